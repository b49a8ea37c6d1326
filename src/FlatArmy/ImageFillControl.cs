/*
 * Drives an Image's fill from a float model field clamped to 0..1, easing toward each new value
 * every frame, or snapping to it when easing is zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy
{
	public class ImageFillControl : BaseBindableBehaviour
	{
		public string dataName = string.Empty;
		public float easing;

		private Image img;
		private float desiredFill; 
		private float currentFill = 0;

		private void Start()
		{
			img = GetComponent<Image>();
			BindChangeField(dataName, OnChange);
			OnChange();

			// The first value appears at once, without easing.
			img.fillAmount = desiredFill;
			currentFill = desiredFill;
		}

		private void OnChange()
		{
			desiredFill = Mathf.Clamp01(Model.Get<float>(dataName)); 

			if (easing == 0)
			{
				img.fillAmount = desiredFill;
				currentFill = desiredFill;
			}
		}

		private void Update()
		{
			if (currentFill != desiredFill)
			{
				// Each frame covers deltaTime/easing of the remaining gap; Lerp clamps that
				// fraction to 1.
				currentFill = Mathf.Lerp(currentFill, desiredFill, Time.deltaTime / easing); 
				img.fillAmount = currentFill;
			}
		}
	}
}
