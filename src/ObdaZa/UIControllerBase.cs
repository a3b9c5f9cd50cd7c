/*
 * Base class for UI controllers that listen for messages through UIManager. RegisterSelf and
 * UnRegisterSelf keep msgids as the set of ids this controller listens to and pass each change on
 * to UIManager, and OnDestroy unregisters whatever remains. It also looks up UI elements by names
 * relative to this object's name. It swaps RawImage textures or materials with a delay so the old
 * asset can be destroyed.
 */
using System.Linq;

namespace ObdaZa
{
    public class UIControllerBase : MonobehaviorListener
    {
        public ushort[] msgids;

        protected virtual void Awake()
        {
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Union removes duplicates: registering {2,3} when msgids holds {1,2} leaves {1,2,3},
            // while only {2,3} is passed to UIManager.
            this.msgids = ((System.Collections.Generic.IEnumerable<ushort>)(this.msgids)).Union((System.Collections.Generic.IEnumerable<ushort>)(msgids)).ToArray<ushort>();
            Singleton<UIManager>.Instance.RegisterMessage(listener, msgids);
        }

        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            this.msgids = ((System.Collections.Generic.IEnumerable<ushort>)(this.msgids)).Except<ushort>((System.Collections.Generic.IEnumerable<ushort>)(msgids)).ToArray<ushort>();
            Singleton<UIManager>.Instance.UnRegisterMessage(listener, msgids);
        }

        public MsgUIBehaviour GetUI(string path)
        {
            // Names are scoped by this GameObject's name: name "Shop" with path "Buy" looks up
            // "Shop/Buy".
            return Singleton<UIManager>.Instance.GetUI(this.name + "/" + path);
        }

        public void SendMsg(MessageBase msg)
        {
            Singleton<UIManager>.Instance.SendMsg(msg);
        }

        public void RefreshRawImageTexture(UnityEngine.UI.RawImage rawImage, UnityEngine.Texture2D texture)
        {
            this.StopCoroutine(this._RefreshImage(rawImage, texture));
            this.StartCoroutine(this._RefreshImage(rawImage, texture));
        }

        private System.Collections.IEnumerator _RefreshImage(UnityEngine.UI.RawImage rawImage, UnityEngine.Texture2D texture)
        {
            // The old texture is destroyed one second later, after the new one has been assigned.
            UnityEngine.Object.Destroy(rawImage.texture, 1f);
            yield return null;
            rawImage.texture = texture;
        }

        public void RefreshRawImageMaterial(UnityEngine.UI.RawImage rawImage, UnityEngine.Material material)
        {
            this.StopCoroutine(this._RefreshMaterial(rawImage, material));
            this.StartCoroutine(this._RefreshMaterial(rawImage, material));
        }

        private System.Collections.IEnumerator _RefreshMaterial(UnityEngine.UI.RawImage rawImage, UnityEngine.Material material)
        {
            UnityEngine.Material mat = rawImage.material;
            rawImage.material = material;
            yield return null;
            // The default material is shared, so only a replaced custom material is destroyed.
            if (mat != rawImage.defaultMaterial)
                UnityEngine.Object.Destroy(mat);
        }

        protected virtual void OnDestroy()
        {
            if (msgids != null)
            {
                UnityEngine.Debug.Log(name);
                // Passing msgids itself empties the stored array and unregisters every id.
                UnRegisterSelf(this, msgids);
            }
        }
    }
}
