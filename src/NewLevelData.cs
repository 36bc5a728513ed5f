/*
 * Fills a level entry with a fixed placeholder title, description and author and the
 * create-new-level icon, with every state not applicable.
 */
using UnityEngine;

public class NewLevelData : UGCLevelData
{
    public override void GetDetails(uint priority)
    {
        setTitle("New level");
        setDescription("New description");
        setAuthor("New author");
        setPreview(Resources.Load<Texture2D>("LevelCreator/CreateNewLevelIcon"));
        setSubscribtionState(SubscribtionState.NotApplicable);
        setRemoteStorageState(RemoteStorageState.NotApplicable);
        setCanBeCompletedState(CanBeCompletedState.NotApplicable);
    }
}
