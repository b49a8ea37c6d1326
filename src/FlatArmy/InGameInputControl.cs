/*
 * Holds a process-wide direction and pressed flag for each StickerType, and raises OnEndAction
 * when a stick is released after a deliberate push.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class InGameInputControl
    {
        private static InGameInputControl instance = new InGameInputControl();

        public event Action<StickerType, Vector2> OnEndAction;

        public InGameInputControl()
        {
            Vectors = new Dictionary<StickerType, Vector2>();
            States = new Dictionary<StickerType, bool>();
            // Every enum value gets an entry up front, so the indexers in SetStick find a key for
            // every StickerType value.
            foreach (StickerType stick in Helper.GetEnumValues<StickerType>())
            {
                Vectors[stick] = Vector2.zero;
                States[stick] = false;
            }
        }

        public Dictionary<StickerType, Vector2> Vectors { get; set; }

        public Dictionary<StickerType, bool> States { get; set; }

        public static InGameInputControl Instance
        {
            get { return instance; }
        }

        public void SetStick(StickerType stick, Vector2 dir, bool state)
        {
            // Fires only on a change from pressed to released when the final direction is longer
            // than 0.5, passing it normalized; (0.6, 0) fires as (1, 0), while (0.3, 0) fires
            // nothing.
            if (States[stick] && !state && dir.magnitude > 0.5f && OnEndAction != null)
            {
                OnEndAction(stick, dir.normalized);
            }

            Vectors[stick] = dir;
            States[stick] = state;
        }
    }
}
