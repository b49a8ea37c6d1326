/*
 * Shows or hides the object's first child.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class BigStoneHit : MonoBehaviour
    {
        public void Switch(bool value)
        {
            transform.GetChild(0).gameObject.SetActive(value);
        }
    }
}
