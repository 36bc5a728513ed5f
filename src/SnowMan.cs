/*
 * Slows the level the first time its trigger fires, then unsubscribes its handler. Reset stores
 * the level to slow and resets the trigger's first-fire state.
 */
using UnityEngine;

public class SnowMan : MonoBehaviour
{
    public World14Level1 world14Level1;

    private ColliderTrigger _colliderTrigger;

    void Awake()
    {
        _colliderTrigger = GetComponent<ColliderTrigger>();
        _colliderTrigger.onFirstTrigger += handleonFirstTrigger;
    }

    public void Reset(World14Level1 world14Level1)
    {
        this.world14Level1 = world14Level1;

        // Reset can run before Awake has cached the trigger.
        if (_colliderTrigger != null)
        {
            _colliderTrigger.ResetFirst();
        }
    }

    void Destroy()
    {
    }

    void handleonFirstTrigger(Collider2D otherCollider)
    {
        _colliderTrigger.onFirstTrigger -= handleonFirstTrigger;

        world14Level1.SpeedDown(false, 0.5f);
    }
}
