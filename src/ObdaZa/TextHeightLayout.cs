/*
 * Keeps a LayoutElement's preferred height equal to the text's preferred height plus baseHeight,
 * recomputed whenever the text marks its layout dirty and once a frame after Start; text height 42
 * with baseHeight 10 gives 52.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ObdaZa
{
    [AddComponentMenu("ObdaZa/UI/TextHeightLayout")]
    public class TextHeightLayout : MonoBehaviour
    {
        public LayoutElement element;
        public Text text;
        public int baseHeight;

        void Awake()
        {
            text.RegisterDirtyLayoutCallback(Recalculate);
        }

        private IEnumerator Start()
        {
            yield return 1;
            Recalculate();
        }

        void Recalculate()
        {
            element.preferredHeight = text.preferredHeight + baseHeight;
        }
    }
}
