/*
 * Reads the Horizontal/Vertical and ShootHorizontal/ShootVertical input axes every frame and
 * forwards them to InGameInputControl.Instance as the moving and shooting sticks. A stick is
 * forwarded only while both its enabled and its visible model fields are true. The bound change
 * handlers recompute that permission. When it turns false they send one zero, inactive stick
 * state, because Update then stops calling SetStick for that stick and would otherwise leave its
 * last value in place.
 */
namespace DalriVex.FlatArmy {
    using DalriVex.FSM;
    using UnityEngine;

    public class AnalogInput: BaseBindableBehaviour {
        /// <summary>
        /// isMoving and isShooting hold the active flag last sent for each stick; canMove and
        /// canShoot gate whether Update sends anything at all.
        /// </summary>
        private bool isMoving;
        private bool isShooting;
        private bool canMove;
        private bool canShoot;

        /// <summary>
        /// Creates a new GameObject that carries only this component; Unity then drives its Start
        /// and Update.
        /// </summary>
        public static void Init() {
            GameObject gameObject = new GameObject("AnalogInput");

            gameObject.AddComponent<AnalogInput>();
        }

        private void Start() {
            // The enabled field and the visible field of a stick both route to the same handler,
            // so a change to either one recomputes the combined permission. The two direct calls
            // below set the flags once before any change arrives.
            BindChangeField(StickerButtonControl.GetEnabledDataname(StickerType.Moving), OnMovingState);
            BindChangeField(StickerButtonControl.GetEnabledDataname(StickerType.Shooting), OnShootState);
            BindChangeField(StickerButtonControl.GetVisibleDataname(StickerType.Moving), OnMovingState);
            BindChangeField(StickerButtonControl.GetVisibleDataname(StickerType.Shooting), OnShootState);
            OnMovingState();
            OnShootState();
        }

        private void OnMovingState() {
            // A field missing from the model reads as true, so a stick is allowed unless the model
            // says otherwise.
            canMove = Model.Get<bool>(StickerButtonControl.GetEnabledDataname(StickerType.Moving), true);
            canMove = canMove && Model.Get<bool>(StickerButtonControl.GetVisibleDataname(StickerType.Moving), true);
            if (!canMove) {
                InGameInputControl.Instance.SetStick(StickerType.Moving, Vector2.zero, false);
            }
        }

        private void OnShootState() {
            canShoot = Model.Get<bool>(StickerButtonControl.GetEnabledDataname(StickerType.Shooting), true);
            canShoot = canShoot && Model.Get<bool>(StickerButtonControl.GetVisibleDataname(StickerType.Shooting), true);
            if (!canShoot) {
                InGameInputControl.Instance.SetStick(StickerType.Shooting, Vector2.zero, false);
            }
        }

        private void Update() {
            // Move
            Vector2 move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

            // Shoot
            Vector2 shoot = new Vector2(Input.GetAxis("ShootHorizontal"), Input.GetAxis("ShootVertical"));

            // Send to input control
            if (canMove) {
                isMoving = !move.IsZero();
                InGameInputControl.Instance.SetStick(StickerType.Moving, move, isMoving);
            }

            if (canShoot) {
                isShooting = !shoot.IsZero();
                // The shoot vector is normalized so only its direction is forwarded, while the
                // move vector keeps the magnitude of its axes.
                InGameInputControl.Instance.SetStick(StickerType.Shooting, shoot.normalized, isShooting);
            }
        }
    }
}
