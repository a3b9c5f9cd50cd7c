/*
 * Shows one CustomTileViewItem in a UIWidgets tile. SetData shows or hides the tile, binds the
 * item, and copies its cover sprite, page name, figure number and selection flag into whichever UI
 * references are assigned. The Item setter moves the OnChange subscription from the old item to
 * the new one and then calls UpdateView, which clears the view when no item is bound. OnDestroy
 * drops the subscription so that a destroyed tile no longer listens to its item.
 */
using System;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace SubScene
{
    public class CustomTileViewComponent : UIWidgets.ListViewItem, UIWidgets.IViewData<CustomTileViewItem>
    {

        [SerializeField]
        public Image CoverIcon;

        [SerializeField]
        public Text PageName;

        [SerializeField]
        public Text FigureNumber;

        [SerializeField]
        public GameObject SelectedSignal;

        CustomTileViewItem item;
        public CustomTileViewItem Item
        {
            get
            {
                return item;
            }
            set
            {

                // Unsubscribing before the swap keeps a reused tile from reacting to changes in
                // the item it showed before.
                if (item != null)
                {
                    item.OnChange -= UpdateView;
                }

                item = value;

                if (item != null)
                {
                    item.OnChange += UpdateView;
                }

                UpdateView();
            }
        }

        public void SetData(CustomTileViewItem item)
        {
            gameObject.SetActive(item != null);
            //被当作空数据时，会同步设置成非激活，下次赋值对象时需要设置成激活才能显示

            Item = item;
            // The empty case clears only the references that are assigned. SelectedSignal is left
            // as it is in this branch.
            if (Item == null)
            {
                if (CoverIcon != null)
                {
                    CoverIcon.sprite = null;
                }
                if (PageName != null)
                {
                    PageName.text = string.Empty;
                }

                if (FigureNumber != null)
                {
                    FigureNumber.text = string.Empty;
                }
            }
            else
            {
                if (CoverIcon != null)
                {
                    CoverIcon.sprite = Item.CoverIcon;
                }
                if (PageName != null)
                {
                    PageName.text = Item.PageName;
                }
                if (FigureNumber != null)
                {
                    // A missing number, or the literal text FigureNumber, counts as blank. The
                    // blank is written back to the item itself, not only to the label.
                    if (string.IsNullOrEmpty(Item.FigureNumber) ||
                        Item.FigureNumber.Equals("FigureNumber"))
                    {
                        Item.FigureNumber = string.Empty;
                    }
                    FigureNumber.text = Item.FigureNumber;
                }
                if (SelectedSignal != null)
                {
                    SelectedSignal.SetActive(Item.IsSelected);
                }
            }
        }

        protected virtual void UpdateView()
        {
            // This method acts only when no item is bound. For a bound item it changes nothing, so
            // a bound tile's fields are filled by SetData.
            if (Item == null)
            {
                CoverIcon.sprite = null;
                PageName.text = string.Empty;
                FigureNumber.text = string.Empty;
                SelectedSignal.SetActive(false);
                return;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Without this step, the item's OnChange would still hold a handler on this destroyed
            // component.
            if (item != null)
            {
                item.OnChange -= UpdateView;
            }
        }
    }
}
