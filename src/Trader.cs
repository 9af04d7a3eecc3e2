/*
 * Trader that keeps facing the player across the ground plane and, on interaction, swaps one
 * inventory item matching the payment's name for the sale item.
 */
using UnityEngine;

public class Trader : Interactable
{
    [SerializeField] private Collider _interactCollider;
    [SerializeField] private ItemDefinition _payment;
    [SerializeField] private ItemDefinition _sale;

    private Vector3 playerPosition => MonoSingleton<PlayerController>.Instance.GetBodyPosition();

    protected override void Awake()
    {
        // Runs before base.Awake so the Interaction built there gets this text.
        SetText("Trade " + _payment?.ItemName + " for " + _sale?.ItemName);
        base.Awake();
    }

    private void Update()
    {
        transform.LookAt(new Vector3(playerPosition.x, transform.position.y, playerPosition.z));
    }

    protected override void Interact()
    {
        PlayerInventory inventory = MonoSingleton<PlayerInventory>.Instance;

        if (inventory.Find(_payment.ItemName, out ItemDefinition item))
        {
            inventory.Remove(item);
            inventory.Add(_sale);

            // After a trade the set collider is disabled and the prompt cleared; with no matching
            // item nothing changes.
            if (_interactCollider)
            {
                _interactCollider.enabled = false;
            }

            MonoSingleton<InteractionController>.Instance.SetInteraction(null);
        }
    }
}
