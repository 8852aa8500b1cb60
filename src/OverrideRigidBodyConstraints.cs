/*
 * Each frame, rebuilds the attached Rigidbody's constraint flags from the two inspector-editable
 * axis sets, so edits take effect while running and constraints set elsewhere are overwritten.
 */
using UnityEngine;

public class OverrideRigidBodyConstraints : MonoBehaviour {
    /// <summary>
    /// Serializable lets Unity show and save each axis group's flags in the inspector.
    /// </summary>
    [System.Serializable]
    public class FreezeAxes {
        public bool x, y, z;
    }

    public FreezeAxes freezePosition = new FreezeAxes();
    public FreezeAxes freezeRotation = new FreezeAxes();

    void Update() {
        if (this.rigidbody != null) {
            // Starting from None releases any axis unticked since the last frame; for example,
            // only freezePosition.y and freezeRotation.z yields FreezePositionY | FreezeRotationZ.
            RigidbodyConstraints constraints = RigidbodyConstraints.None;
            if (freezePosition.x) {
                constraints |= RigidbodyConstraints.FreezePositionX;
            }
            if (freezePosition.y) {
                constraints |= RigidbodyConstraints.FreezePositionY;
            }
            if (freezePosition.z) {
                constraints |= RigidbodyConstraints.FreezePositionZ;
            }
            if (freezeRotation.x) {
                constraints |= RigidbodyConstraints.FreezeRotationX;
            }
            if (freezeRotation.y) {
                constraints |= RigidbodyConstraints.FreezeRotationY;
            }
            if (freezeRotation.z) {
                constraints |= RigidbodyConstraints.FreezeRotationZ;
            }
            this.rigidbody.constraints = constraints;
        }
    }
}
