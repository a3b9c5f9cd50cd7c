/*
 * Node that overwrites the position, rotation and scale of the target GameObject from nine float
 * inputs. Two flags choose whether position and rotation are applied in parent space or in world
 * space, while scale is always set locally. The defaults give the origin, no rotation and unit
 * scale.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("SetTransformNode", "GameObject")]
    public sealed class SetTransformNode : StoryNode {
        [NodeMember("px", true)]
        public NodeProperty<float> px = new NodeProperty<float>(0.0f);

        [NodeMember("py", true)]
        public NodeProperty<float> py = new NodeProperty<float>(0.0f);

        [NodeMember("pz", true)]
        public NodeProperty<float> pz = new NodeProperty<float>(0.0f);


        [NodeMember("rx", true)]
        public NodeProperty<float> rx = new NodeProperty<float>(0.0f);

        [NodeMember("ry", true)]
        public NodeProperty<float> ry = new NodeProperty<float>(0.0f);

        [NodeMember("rz", true)]
        public NodeProperty<float> rz = new NodeProperty<float>(0.0f);


        [NodeMember("sx", true)]
        public NodeProperty<float> sx = new NodeProperty<float>(1.0f);

        [NodeMember("sy", true)]
        public NodeProperty<float> sy = new NodeProperty<float>(1.0f);

        [NodeMember("sz", true)]
        public NodeProperty<float> sz = new NodeProperty<float>(1.0f);


        [NodeMember("localPosition", true)]
        public NodeProperty<bool> localPosition = new NodeProperty<bool>(true);

        [NodeMember("localRoatation", true)]
        public NodeProperty<bool> localRoatation = new NodeProperty<bool>(true);


        [NodeMember("Target GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);


        [NodeMember("Do", true)]
        public void Do() {
            // A null or destroyed target skips the whole update.
            if(gameObject.GenericValue) {
                // The three float properties are used directly as components, e.g. 1, 2, 3 gives
                // Vector3(1, 2, 3).
                Vector3 p = new Vector3(px, py, pz);
                // Euler angles are in degrees, and Unity applies them about Z, then X, then Y; rx
                // 90 gives a quarter turn about X.
                Quaternion r = Quaternion.Euler(rx, ry, rz);
                Vector3 s = new Vector3(sx, sy, sz);

                // With the flag set, the position is relative to the parent; for a root object
                // both branches give the same result.
                if(localPosition.GenericValue) {
                    gameObject.GenericValue.transform.localPosition = p;
                }
                else {
                    gameObject.GenericValue.transform.position = p;
                }

                if(localRoatation.GenericValue) {
                    gameObject.GenericValue.transform.localRotation = r;
                }
                else {
                    gameObject.GenericValue.transform.rotation = r;
                }

                // Unity has no settable world scale, so scale is always relative to the parent.
                gameObject.GenericValue.transform.localScale = s;
            }
        }
    }
}
