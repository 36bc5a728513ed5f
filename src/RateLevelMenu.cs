/*
 * Lets a player vote a Steam Workshop level up or down. Show stores the level's published file ID,
 * and a vote sends it to SteamRemoteStorage with the chosen direction. The result goes to a
 * CallResult bound to onUpdateVote. Voting and Back both hide this menu and reopen the
 * user-generated levels menu on the subscribed levels entry.
 */
using System;
using Steamworks;
using UnityEngine;


public class RateLevelMenu : GameMenu
{
	public MenuOption[] menuOptions;
	/// <summary>
	/// ID of the level to vote on; set by Show after the menu opens and read whenever a vote is
	/// cast.
	/// </summary>
	private ulong _steamPublishedFileId;

	/// <summary>
	/// Kept in a field so the CallResult stays referenced while the vote request is pending.
	/// </summary>
	private CallResult<RemoteStorageUpdateUserPublishedItemVoteResult_t> _updateVoteCallResult;


	protected override void Awake()
	{
		base.Awake();
		getMenuOptions();
	}


	public virtual void Show(Player player, LevelData levelData, bool unlockMouse)
	{
		if(unlockMouse)
		{
			// The cursor is unlocked only when the caller asks, before the menu appears.
			_controllerManager.LockCursor(false);
		}
		Show(player);
		_steamPublishedFileId = levelData.steamPublishedFileId;
	}


	private void getMenuOptions()
	{
		_menuOptions = menuOptions;
	}


	protected override void activateMenuOption(Controller controller)
	{
		MenuOption menuOption = _menuOptions[_selectedOption];
		switch(menuOption.action)
		{
			case MenuOption.Action.RateUp:
				voteUp(controller);
				break;

			case MenuOption.Action.RateDown:
				voteDown(controller);
				break;

			case MenuOption.Action.Back:
				showWorkshopMenu(controller);
				break;
		}
	}

	private void voteUp(Controller controller)
	{
		vote(true, controller);
	}


	private void voteDown(Controller controller)
	{
		vote(false, controller);
	}


	private void vote(bool voteUp, Controller controller)
	{
		// A new CallResult is created for each vote, replacing any earlier one.
		_updateVoteCallResult = CallResult<RemoteStorageUpdateUserPublishedItemVoteResult_t>.Create(onUpdateVote);

		SteamAPICall_t updateVoteHandle = SteamRemoteStorage.UpdateUserPublishedItemVote(new PublishedFileId_t (_steamPublishedFileId), voteUp);
		_updateVoteCallResult.Set(updateVoteHandle, null);

		base.activateMenuOption(controller);
		// The menu returns to the workshop list right after sending the vote, without waiting for
		// the result.
		showWorkshopMenu(controller);
	}



	private void showWorkshopMenu(Controller controller)
	{
		Hide(false);
		ObjectPool.gameGUI.userGeneratedLevelsMenu.Show(controller, MenuOption.Action.ShowSubscribedLevels);
	}


	private void onUpdateVote(RemoteStorageUpdateUserPublishedItemVoteResult_t result, bool fail)
	{
	}
}
