/*
 * Binds an InputField to a string model field in both directions: each edit writes the text to
 * dataName, and a change to dataName writes the model value into the field. The
 * "<dataName>_enabled" field, true when unset, switches this component and the field's
 * interactability.
 */
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy
{
	[RequireComponent(typeof(InputField))]
	public class InputFieldControl : BaseBindableBehaviour
	{
		public string dataName = string.Empty;

		public virtual string DatanameEnabled
		{
			get { return string.Format("{0}_enabled", dataName); }
		}

		public InputField InputFieldConponent { get; set; }

		private void Awake()
		{
			InputFieldConponent = GetComponent<InputField>();

			InputFieldConponent.onValueChanged.RemoveAllListeners();
			InputFieldConponent.onValueChanged.AddListener(SendValue);
		}

		private void Start()
		{
            BindChangeField(DatanameEnabled, ChangeEnabled);
		    BindChangeField(dataName, ChangeText);

            ChangeEnabled(null);
			// Pushes the field's starting text to the model so both begin equal.
			SendValue(InputFieldConponent.text);
		}

		protected virtual void ChangeText()
		{
			InputFieldConponent.text = Model.GetString(dataName, string.Empty);
		}

		protected virtual void ChangeEnabled(ZEventArgs args)
		{
			enabled = Model.GetBool(DatanameEnabled, true);
			InputFieldConponent.interactable = enabled;
		}

		private void SendValue(string newValue)
		{
			Main.Instance.Data.Set(dataName, newValue);
		}
	}
}
