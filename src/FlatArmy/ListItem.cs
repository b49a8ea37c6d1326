/*
 * A list entry that holds an arbitrary Object and shows a selection mark when a model field holds
 * that same object. A click writes Object into that field, and a bool filter field can hide the
 * entry. Clone makes an active, named copy under the same parent.
 */
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy
{
    public class ListItem:BaseBindableBehaviour
    {
		public Image Icon;
		public Text Text;
		public GameObject selectionImage;

		private bool isEnabledCurrent;
		private string filterDataname;

        public string SelectionDataName { get; set; }

        public object Object { get; set; }

		private Button button;

		private void Awake()
		{
			button = GetComponent<Button>();
		}

		private void Start()
		{
			// Without a selection field no binding is made, so the mark is never updated.
			if (!string.IsNullOrEmpty(SelectionDataName))
			{
				BindChangeField(SelectionDataName, OnSelectionChange);
			}
		}

		public void AddFilterBinding(string bindDataName)
		{
			filterDataname = bindDataName;
			BindChangeField(bindDataName, OnChangeFilter);

			OnChangeFilter();
		}

		private void OnChangeFilter()
		{
			// An unset filter counts as true, so the item stays visible.
			gameObject.SetActive(Main.Instance.Data.GetBool(filterDataname, true));
		}

        private void OnSelectionChange(ZEventArgs a)
        {
            if (Object != null)
            {
                // Comparing as object is reference equality, so the mark shows only when the field
                // holds this very instance.
                selectionImage.SetActive(Model.Get(SelectionDataName, (object)null) == Object);
            }
            else
            {
                selectionImage.SetActive(false);
            }
        }

		public void Check(){
		}

        public void AddAction(UnityEngine.Events.UnityAction action)
        {
            // Does nothing without a Button on this object or with a null action.
            if (action != null && button != null)
            {
                button.onClick.AddListener(action);
            }
        }

		public void AddSetObjectAction()
		{
			if (button != null)
			{
				button.onClick.AddListener(delegate {
					Main.Instance.Data.Set(SelectionDataName, Object);
				});
			}
		}

		public ListItem Clone(string itemName, Sprite icon = null)
		{
			var l = Instantiate(this);
			l.transform.SetParentClear(this.transform.parent);

			l.gameObject.name = itemName;

			if (l.Icon != null)
			{
				// A null icon clears the copy's sprite.
				l.Icon.sprite = icon;
			}

			if (Text != null)
			{
				l.Text.text = L._(itemName);
			}

			l.gameObject.SetActive(true);

			return l;
		}
    }
}
