/*
 * Turns a tile view selection into one selected item, in both the data and the visuals, and
 * publishes a string describing the chosen page through OnPageSelect. Awake subscribes
 * ItemSelected and ItemDeselected to the base selection events. ItemSelected clears the selection
 * signal on every tile component under Container and the IsSelected flag on every data item. It
 * then sets both for the chosen index and builds the message. Init runs the base initialisation at
 * most once, so the data-loading script can call it before filling DataSource. Selection state is
 * read and changed only through the base class methods.
 */
using EzComponents;
using UIWidgets;
using UnityEngine;

namespace SubScene
{
    public class CustomTileView : TileViewCustom<CustomTileViewComponent, CustomTileViewItem>
    {
        /// <summary>
        /// Guards Init so base.Init runs once per instance, however many times Init is called.
        /// </summary>
        private bool isCustomTileViewInited = false;

        public StringEvent OnPageSelect = new StringEvent();

        protected override void Awake()
        {
            OnSelect.AddListener(ItemSelected);
            OnDeselect.AddListener(ItemDeselected);
        }

        private void ItemSelected(int index, ListViewItem component)
        {
            // With a null component, existing tile signals are left as they are and only the data
            // flags are reset.
            if (component != null)
            {
                var comps = Container.gameObject.GetComponentsInChildren<CustomTileViewComponent>();
                foreach (var comp in comps)
                {
                    comp.SelectedSignal.SetActive(false);
                }
            }

            // 把所有的数据的isSelect都设为false，然后再把选中的isSelect为true
            foreach (var d in DataSource)
            {
                d.IsSelected = false;
            }

            // The index must be within DataSource, otherwise the indexer throws before any message
            // is sent.
            DataSource[index].IsSelected = true;
            var sel = component as CustomTileViewComponent;
            // Only the passed component's signal is turned on; every other tile was switched off
            // above.
            if (sel != null)
                sel.SelectedSignal.SetActive(DataSource[index].IsSelected);

            string postMessage = "pagelist://doType?#";
            OnPageSelect.Invoke(
                    postMessage
                    + index
                    + "|" + "projectPath=" + DataSource[index].ProjectPath
                    + "&" + "sceneGuid=" + DataSource[index].SceneGuid
                    + "&" + "sceneName=" + DataSource[index].SceneName
                    + "&" + "pageName=" + DataSource[index].PageName
                    + "&" + "modelName=" + DataSource[index].ModelName
                    + "&" + "haveMulModel=" + DataSource[index].HaveModels
                    + "&" + "sectionNum=" + DataSource[index].SortingName
                    + "&" + "autoShow=" + DataSource[index].AutoShowPoint
                    );
        }


        private void ItemDeselected(int index, ListViewItem component)
        {
        }

        public override void Init()
        {
            if (isCustomTileViewInited)
                return;
            isCustomTileViewInited = true;
            base.Init();
        }

        /// <summary>
        /// use this function to supply the selectIndex, because the UIWidget holds the list view's state not script
        /// </summary>
        /// <param name="index"></param>
        public void SelectItemAt(int index)
        {
            // Selection goes through the base list view, which owns SelectedIndex, instead of
            // setting IsSelected on DataSource directly.
            Select(index);
        }

        public int GetSelectedIndex()
        {
            return SelectedIndex;
        }

        public void DeselectItemAt(int index)
        {
            Deselect(index);
        }
    }
}
