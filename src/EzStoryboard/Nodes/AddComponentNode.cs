/*
 * Adds a component, chosen by type name at run time, to the target GameObject and publishes the
 * new component through the component resource.
 */
using System;
using EzStoryboard;
using UnityEngine;
using UnityEngine.UI;

namespace EzStoryboard.Nodes
{
    /// <summary>
    /// 添加脚本组件节点
    /// </summary>
    [StoryNode("AddComponent", "MonoBehaviour")]
    public sealed class AddComponentNode : StoryNode
    {
        [NodeMember("目标GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("Component FullName", true)]
        public NodeProperty<string> name = new NodeProperty<string>(string.Empty);

        [NodeMember("Component", true)]
        public NodeResource<Component> component = new NodeResource<Component>(null);


        [NodeMember("添加",true)]
        public void Do()
        {
            // Type.GetType returns null unless the name is namespace-qualified; types outside the
            // calling assembly and the core library also need their assembly name.
            var va=Type.GetType(name.GenericValue);
            if (va != null)
            {
                component.GenericValue = gameObject.GenericValue.AddComponent(va);
            }
        }
    }
}
