/*
 * Shows an int model field in a Text, with optional group separators and optional easing toward
 * new values; the companion "_visible" and "_color" fields set visibility and tint.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy
{
	internal class IntLabelControl : BaseBindableBehaviour
	{
		public string dataName = string.Empty;

		public bool thousandSeparator;
		public float easingSpeed = 0;

	    public bool defaultVisible = true;

		protected Text text;

		int desiredValue = 0;
		int? currentvalue = null;

		public static string GetVisibleDataName(string dataName)
		{
			return string.Format("{0}_visible", dataName);
		}

		public static string GetColorDataName(string dataName)
		{
			return dataName + "_color";
		}

		protected virtual void Awake()
		{
			text = gameObject.GetComponent<Text>();
		}

		protected virtual void Start()
		{
			BindChangeField(dataName, OnValueChange);
			BindChangeField(GetColorDataName(dataName), OnChangeColor);
			BindChangeField(GetVisibleDataName(dataName), OnChangeVisible);

			OnChangeVisible();
			OnValueChange();
			OnChangeColor();
		}

		protected virtual void OnChangeVisible()
		{
		    text.enabled = Model.GetBool(GetVisibleDataName(dataName), defaultVisible);
		}

		protected virtual void OnChangeColor()
		{
			text.color = Model.Get<Color>(GetColorDataName(dataName), text.color);
		}

		protected virtual void OnValueChange()
		{
			var value = Model.Get<int>(dataName);

			desiredValue = value;

			// The first value, or any value when easingSpeed is zero, shows at once; Update then
			// returns early because current equals desired, so it never divides by zero.
			if (currentvalue == null || easingSpeed == 0)
			{
				currentvalue = desiredValue;
			}

			SetText((int)currentvalue);
		}

		private void Update()
		{
			if (currentvalue == null || currentvalue.Value == desiredValue)
				return;

			// Rounding toward the target guarantees progress: going from 99 to 100 with t 0.1,
			// Lerp gives 99.1 and the ceiling makes it 100, whereas flooring would stall at 99.
			if (currentvalue.Value < desiredValue)
			{
				currentvalue = Mathf.CeilToInt(Mathf.Lerp(currentvalue.Value, desiredValue, Time.deltaTime / easingSpeed));
			}
			else
			{
				currentvalue = Mathf.FloorToInt(Mathf.Lerp(currentvalue.Value, desiredValue, Time.deltaTime / easingSpeed));
			}

			SetText((int)currentvalue);
		}

		private void SetText(int value)
		{
			if (thousandSeparator)
			{
				// Takes only the group separator from the current culture and uses no decimals, so
				// 1234567 shows as 1,234,567 where that separator is a comma.
				NumberFormatInfo nfi = new NumberFormatInfo();
				nfi.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
				nfi.NumberDecimalDigits = 0;

				text.text = value.ToString("n", nfi);
			}
			else
			{
				text.text = value.ToString();
			}
		}
	}
}
