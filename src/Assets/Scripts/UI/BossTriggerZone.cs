/*
 * Tells the office shift manager when the player walks into or out of this object's trigger
 * collider, so it knows whether the player stands in the dialogue zone.
 */
using UnityEngine;

public class BossTriggerZone : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        // Either the Player tag or a HorrorRoomPlayer component is enough to count as the player.
        if (other.CompareTag("Player") || other.GetComponent<HorrorRoomPlayer>() != null)
        {
            // With no manager instance present, the event is dropped quietly.
            if (OfficeShiftManager.Instance != null)
            {
                OfficeShiftManager.Instance.SetPlayerInDialogueZone(true);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") || other.GetComponent<HorrorRoomPlayer>() != null)
        {
            if (OfficeShiftManager.Instance != null)
            {
                OfficeShiftManager.Instance.SetPlayerInDialogueZone(false);
            }
        }
    }
}
