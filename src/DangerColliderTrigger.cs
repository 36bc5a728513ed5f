/// <summary>
/// The hero's trigger for dangers: a ColliderTrigger (its layer mask picks the danger layers) kept
/// as its own type so Hero and JetHero can tell it from their other triggers.
/// </summary>
public class DangerColliderTrigger : ColliderTrigger
{
}
