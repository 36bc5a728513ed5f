/*
 * Drives one card in the user-generated level browser. The card shows a level's preview, title,
 * author, description and status icon, plus a vertical list of action buttons that depends on the
 * level's publish and subscription states. Every frame, Update turns five float fields that
 * HOTween animates into colors, so the fades, the loading spinner and the button highlight all
 * work through those floats. The owner must assign ugcLevelData before Show or GetDetails. When
 * details arrive, handleOnAllDetailsSet fills in the text and builds the buttons, later state
 * changes rebuild them, and Activate forwards the chosen button's action to the level data or the
 * owning menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UserGeneratedLevelMenuOption : MenuOption {
	/// <summary>
	/// Slot index along x; each slot is 1.5 local units wide (see screenPos).
	/// </summary>
	private int _screenPos;
	private Player _currentPlayer;
	private UserGeneratedLevelsMenu _uglMenu;
	public tk2dSpriteAnimator loadingIcon;
	public Renderer previewQuad;
	public tk2dTextMesh testTextMesh, testTextMesh2, titleTextMesh, authorTextMesh, descriptionTextMesh;
	public tk2dSprite stateSprite;
	/// <summary>
	/// All eight button meshes, used only to switch each one on or off; their order here is not the
	/// display order.
	/// </summary>
	private List<tk2dTextMesh> _availableButtons;
	/// <summary>
	/// Buttons shown for the current level, in display order; the list index is the selection index
	/// and also drives the vertical layout and the highlight.
	/// </summary>
	private List<tk2dTextMesh> _visibleButtons;
	public tk2dTextMesh agreeButton;
	public tk2dTextMesh createButton;
	public tk2dTextMesh editButton;
	public tk2dTextMesh playButton;
	public tk2dTextMesh publishButton;
	public tk2dTextMesh subscribeButton;
	public tk2dTextMesh unsubscribeButton;
	public tk2dTextMesh deleteLevelButton;

	private Tweener _menuOptionAlphaTweener;
	private Tweener _loadingIconAlphaTweener;
	private Tweener _contentAlphaTweener;
	private Tweener _selectedButtonTweener;
	private Tweener _screenPosOffsetTweener;
	/// <summary>
	/// Last states seen by setVisibleButtons, so the loading icon is tweened only when a state
	/// actually changes; before the first call they hold each enum's zero value.
	/// </summary>
	private UGCLevelData.SubscribtionState _currentSubscriptionState;
	private UGCLevelData.RemoteStorageState _currentRemoteStorageStage;


	/// <summary>
	/// These floats are public because HOTween finds them by the name strings passed to Prop;
	/// renaming one without updating those strings stops its tween.
	/// </summary>
	[HideInInspector] public float _menuOptionAlpha;
	[HideInInspector] public float _loadingIconAlpha;
	public float _contentAlpha;
	[HideInInspector] public float _screenPosOffset;
	/// <summary>
	/// Animated copy of _selectedButton; fractional values during a tween blend the highlight
	/// between two neighbouring buttons.
	/// </summary>
	[HideInInspector] public float _selectedButtonFloat;

	/// <summary>
	/// Index into _visibleButtons, clamped to 0..Count; the value Count is a back slot below the
	/// last button, where Activate does nothing.
	/// </summary>
	private int _selectedButton;
	
	private UGCLevelData _ugcLevelData;
	
	public override void Awake() {
		base.Awake();
		
		// Order here only fixes the order in which setVisibleButtons toggles the buttons active.
		_availableButtons = new List<tk2dTextMesh>(new tk2dTextMesh[]{ 
			agreeButton, 
			createButton, 
			editButton, 
			playButton, 
			publishButton, 
			subscribeButton, 
			unsubscribeButton, 
			deleteLevelButton
		});
		_visibleButtons = new List<tk2dTextMesh>();
		
		loadingIcon.Play(true);
	}
	
	public void Update() {
		// Colors are recomputed every frame rather than in tween callbacks, so any change to the
		// alpha fields shows on the next frame.
		updateColors();
	}
	
	private void updateColors() {
		// Loading Icon
		Color loadingIconColor = new Color(
			1f, 1f, 1f, 
			_menuOptionAlpha * _loadingIconAlpha
		);
		// Spinner alpha is the card alpha times the loading alpha, so a card at alpha 0 hides the
		// spinner too.
		loadingIcon.Sprite.color = loadingIconColor;
		
		// Preview Quad
		Color previewQuadColor = new Color(
			1f, 1f, 1f, 
			_menuOptionAlpha * ( _contentAlpha - _loadingIconAlpha )
		);
		// The preview fades in as loading ends: on a selected card with details set (content 1,
		// loading 0) this is 1, while loading (content 0, loading 1) it is 0 or less.
		previewQuad.material.color = previewQuadColor;
		
		// Title, Author, Description
		Color titleColor = new Color(
			1f, 1f, 1f, 
			2f * ( _menuOptionAlpha * _contentAlpha - 0.5f )
		);
		// Text appears only in the upper half of the combined alpha: a selected loaded card gives
		// 2*(1-0.5)=1 and a deselected one at 0.5 gives 0, so title, author and description show
		// only on the selected card.
		titleTextMesh.color = titleColor;
		authorTextMesh.color = titleColor;
		descriptionTextMesh.color = titleColor;
		
		// Buttons
		for( int i = 0; i < _visibleButtons.Count; i++ ) {
			// Same text fade, scaled by distance from the highlighted slot: the button at
			// _selectedButtonFloat gets factor 1, buttons one or more slots away get 0.5, and
			// midway through a move (float 0.5) buttons 0 and 1 both get 0.75.
			float buttonAlpha = 2f 
				*( _menuOptionAlpha * _contentAlpha - 0.5f ) 
				* ( 0.5f + 0.5f * Mathf.Clamp( 1f - Mathf.Abs( i - _selectedButtonFloat ), 0f, 1f ) );
			
			Color buttonColor = new Color(
				1f, 1f, 1f, 
				buttonAlpha
			);
			
			_visibleButtons[i].color = buttonColor;
         }
		
		// Status Sprite
		stateSprite.color = titleColor;
	}
	
	public UserGeneratedLevelsMenu uglMenu {
		set {
			// Owning menu, used by play, edit, create and delete; play and edit skip their action
			// while it is unset.
			_uglMenu = value;
		}
	}

	public int screenPos {
		set {
			_screenPos = value;
			
			// Setting the slot snaps the card straight to place; slot 2 puts it at x=3.
			transform.localPosition = new Vector3( _screenPos * 1.5f, 0f, 0f );
		}
		get {
			return _screenPos;
		}
	}

	public void tweenToScreenPos( int newScreenPos ) {
		// The slot is set first so _screenPos already holds the target; the offset then makes the
		// card start one slot to the right and slide left, e.g. slot 2 starts at x=4.5 and ends at
		// x=3.
		screenPos = newScreenPos;

		// A running slide is killed so two tweens never write the offset at once.
		if( _screenPosOffsetTweener != null )
			_screenPosOffsetTweener.Kill();

		_screenPosOffset = 1f;
		
		_screenPosOffsetTweener = HOTween.To( this, 1f,
			new TweenParms()
			.Prop( "_screenPosOffset", 0 )
			.UpdateType( UpdateType.TimeScaleIndependentUpdate )
			.Ease( EaseType.EaseOutExpo )	
			.OnUpdate( new TweenDelegate.TweenCallback( this.updateScreenPosOffset ) ) );
	}

	private void updateScreenPosOffset() {
		// Called on every tween update, because changing the offset field alone does not move the
		// transform.
		transform.localPosition = new Vector3( ( _screenPos + _screenPosOffset ) * 1.5f, 0f, 0f );
	}

	public UGCLevelData ugcLevelData {
		get {
			return _ugcLevelData;
		}
		set {
			// Handlers are removed from the previous level so its events stop updating this card
			// once it is reused.
			if(_ugcLevelData != null) {
				_ugcLevelData.onAllDetailsSet -= this.handleOnAllDetailsSet;
				_ugcLevelData.onStateChange -= this.handleOnStateChange;
			}

			_ugcLevelData = value;
			
			if( value != null ) {
				// Only state changes are hooked here; the details-ready handler is attached by
				// GetDetails.
				_ugcLevelData.onStateChange += this.handleOnStateChange;
			} else {
				// A null level hides the card at once by zeroing its alpha and repainting, without
				// waiting for Update.
				_menuOptionAlpha = 0f;
				updateColors();
			}
		}
	}
	
	public void GetDetails () {
		// Requests details with priority 0.
		GetDetails(0);
	}
	
	public void GetDetails (uint priority) {
		// Removing before adding keeps a single subscription when GetDetails is called repeatedly;
		// _ugcLevelData must already be assigned.
		_ugcLevelData.onAllDetailsSet -= this.handleOnAllDetailsSet;
		_ugcLevelData.onAllDetailsSet += this.handleOnAllDetailsSet;
		
		// If details are already present the handler runs immediately, so the card fills in
		// without an event; otherwise details are requested and the spinner shows until
		// onAllDetailsSet fires.
		if( _ugcLevelData.allDetailsSet ) {
			_contentAlpha = 1f;
			_loadingIconAlpha = 0f;
			handleOnAllDetailsSet();
		} else {
			_ugcLevelData.GetDetails(priority);
			_loadingIconAlpha = 1f;
			_contentAlpha = 0f;
		}
	}

	public override void Show( Player player, bool isSelected, float delay )  {
		// Without level data the card stays as it was and only a warning is logged.
		if ( _ugcLevelData == null ) {
			Debug.LogWarning( "UGC level Data == null!" );
			return;
		}
		
		// The fade always restarts from 0; a selected card ends at 1 and others at 0.5, after the
		// given delay.
		_menuOptionAlpha = 0f;
		
		float alpha = ( isSelected ? 1f : 0.5f );
		
		if( _menuOptionAlphaTweener != null )
			_menuOptionAlphaTweener.Kill();
		
		_menuOptionAlphaTweener = HOTween.To( this, TWEEN_DURATION,
		                              new TweenParms()
		                              .Prop( "_menuOptionAlpha", alpha )
		                              .Delay( delay )
		                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
		                              .Ease( EaseType.EaseOutExpo )		                                      
		                              );
		
		// Content and spinner alphas are set instantly from whether details are already loaded;
		// only the card alpha is tweened.
		if ( _ugcLevelData.allDetailsSet ) {
			_contentAlpha = 1f;
			_loadingIconAlpha = 0f;
		} else {
			_loadingIconAlpha = 1f;
			_contentAlpha = 0f;
		}
	}

	public override void Hide( float delay ) {		
		if( _menuOptionAlphaTweener != null )
			_menuOptionAlphaTweener.Kill();
		
		if( _loadingIconAlphaTweener != null )
			_loadingIconAlphaTweener.Kill();

		if( _contentAlphaTweener != null )
			_contentAlphaTweener.Kill();
			
		if( _selectedButtonTweener != null )
			_selectedButtonTweener.Kill();
			
		if( _menuOptionAlphaTweener != null )
			_menuOptionAlphaTweener.Kill();
			
		// Fades out from the current alpha with no delay.
		_menuOptionAlphaTweener = HOTween.To( this, TWEEN_DURATION,
		                              new TweenParms()
		                              .Prop( "_menuOptionAlpha", 0f )
		                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
		                              .Ease( EaseType.EaseOutExpo )		                                      
		                              );
	
		// Handlers are detached and the field cleared directly, bypassing the setter, so after
		// Hide a new level must be assigned before Show or GetDetails.
		if( _ugcLevelData != null ) {
			_ugcLevelData.onAllDetailsSet -= this.handleOnAllDetailsSet;
			_ugcLevelData.onStateChange -= this.handleOnStateChange;
		}

		_ugcLevelData = null;		
	}

	public override void Select( float delay = 0 ) {		
		if( _menuOptionAlphaTweener != null )
			_menuOptionAlphaTweener.Kill();
		
		_menuOptionAlphaTweener = HOTween.To( this, TWEEN_DURATION,
		                              new TweenParms()
		                              .Prop( "_menuOptionAlpha", 1f )
		                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
		                              .Ease( EaseType.EaseOutExpo )		                                      
		                              );
		
		// Selection starts on the first button.
		_selectedButton = 0;
		// The animated position snaps to the first button with no tween.
		_selectedButtonFloat = 0;
	}

	public override void Deselect( float delay = 0 ) {		
		// Deselected cards settle at half alpha, which the text formula in updateColors turns into
		// fully transparent text and buttons.
		_menuOptionAlphaTweener = HOTween.To( this, TWEEN_DURATION,
		                              new TweenParms()
		                              .Prop( "_menuOptionAlpha", 0.5f )
		                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
		                              .Ease( EaseType.EaseOutExpo )		                                      
		                              );
	}
	
	private void handleOnAllDetailsSet() {
		// Runs once per GetDetails call: it unsubscribes itself below, so a later details event
		// does nothing until GetDetails is called again.
		previewQuad.material.mainTexture = _ugcLevelData.preview;
		
		// Each text assignment is wrapped so a failure on one field is logged and the rest still
		// fill in; a description failure is skipped without a log.
		try {
			titleTextMesh.text = _ugcLevelData.title;
		}
		catch {
			Debug.LogError( "Tried to print " + _ugcLevelData.title );
		}
		
		try {
			authorTextMesh.text = "by " + _ugcLevelData.author;
		}
		catch {
			Debug.LogError( "Tried to print " + _ugcLevelData.author );
		}		
		
		try {
			descriptionTextMesh.text = _ugcLevelData.description;
		}
		catch {
		}
		
		_ugcLevelData.onAllDetailsSet -= this.handleOnAllDetailsSet;
		
		if( _contentAlphaTweener != null )
			_contentAlphaTweener.Kill();
		
		// Content fades in and the spinner fades out together; setVisibleButtons may restart the
		// spinner tween if a publish or subscription is in progress.
		_contentAlphaTweener = HOTween.To( this, TWEEN_DURATION,
		                              new TweenParms()
		                              .Prop( "_contentAlpha", 1f )
		                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
		                              .Ease( EaseType.EaseOutExpo )		                                      
		                              );
		
		if( _loadingIconAlphaTweener != null )
			_loadingIconAlphaTweener.Kill();
		
		_loadingIconAlphaTweener = HOTween.To( this, TWEEN_DURATION,
		                              new TweenParms()
		                              .Prop( "_loadingIconAlpha", 0f )
		                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
		                              .Ease( EaseType.EaseOutExpo )		                                      
		                              );
		
		setVisibleButtons();
	}
	
	private void setVisibleButtons() {
		// The spinner is tweened only when a state differs from the value cached at the end of the
		// previous call, so repeated calls with unchanged states leave a running spinner tween
		// alone.
		if( _ugcLevelData.remoteStorageState != _currentRemoteStorageStage ) {
			if( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.Publishing ) {
				if( _loadingIconAlphaTweener != null )
					_loadingIconAlphaTweener.Kill();
				
				_loadingIconAlphaTweener = HOTween.To( this, TWEEN_DURATION,
				                              new TweenParms()
				                              .Prop( "_loadingIconAlpha", 1f )
				                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
				                              .Ease( EaseType.EaseOutExpo )		                                      
				                              );
				
				
			} else {
				if( _loadingIconAlphaTweener != null )
					_loadingIconAlphaTweener.Kill();
				
				_loadingIconAlphaTweener = HOTween.To( this, TWEEN_DURATION,
				                              new TweenParms()
				                              .Prop( "_loadingIconAlpha", 0f )
				                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
				                              .Ease( EaseType.EaseOutExpo )		                                      
				                              );
			}
		}
		
		
		// This block runs after the storage block and kills its tween, so when both states changed
		// the subscription state decides the spinner.
		if( _ugcLevelData.subscribtionState != _currentSubscriptionState ) {
			if( _ugcLevelData.subscribtionState == UGCLevelData.SubscribtionState.Subscribing ||
			    _ugcLevelData.subscribtionState == UGCLevelData.SubscribtionState.Unsubscribing ) {
				
				if( _loadingIconAlphaTweener != null )
					_loadingIconAlphaTweener.Kill();
				
				_loadingIconAlphaTweener = HOTween.To( this, TWEEN_DURATION,
				                              new TweenParms()
				                              .Prop( "_loadingIconAlpha", 1f )
				                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
				                              .Ease( EaseType.EaseOutExpo )		                                      
				                              );
			} else {
				if( _loadingIconAlphaTweener != null )
					_loadingIconAlphaTweener.Kill();
				
				_loadingIconAlphaTweener = HOTween.To( this, TWEEN_DURATION,
				                              new TweenParms()
				                              .Prop( "_loadingIconAlpha", 0f )
				                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
				                              .Ease( EaseType.EaseOutExpo )		                                      
				                              );
			}
		}
		
		
		
		// The list is rebuilt from scratch; the order of the checks below is the top-to-bottom
		// order of the buttons.
		_visibleButtons.Clear();
		
		// Play
		if(
		( _ugcLevelData.subscribtionState == UGCLevelData.SubscribtionState.Subscribed		)||	// Subscribed
		( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.Published )||	// Published
		( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.NotPublished )||	// NotPublished
		( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.PublishedButChanged )	// ChangesNotPublished
		) {
			_visibleButtons.Add( playButton );
		}
		
		// Edit
		if( 
		( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.NotPublished )||	// NotPublished
		( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.Published )||	// Published
		( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.PublishedButChanged )	// ChangesNotPublished
		) {
			_visibleButtons.Add( editButton );
		}
		
		// Publish
		if( 
		( ( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.NotPublished )||	// NotPublished
		( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.PublishedButChanged ) )	// ChangesNotPublished
		&&	( _ugcLevelData.description != string.Empty )
		&&	( _ugcLevelData.title != string.Empty ) ) {
			// Publish needs an unpublished or changed level with non-empty title and description,
			// and completion either verified or not applicable; a draft with an empty description
			// gets no Publish button.
			if( ( _ugcLevelData.canBeCompletedState == UGCLevelData.CanBeCompletedState.CanBeCompleted )||	// Can be completed
			( _ugcLevelData.canBeCompletedState == UGCLevelData.CanBeCompletedState.NotApplicable ) ) {	// Not applicable
				_visibleButtons.Add( publishButton );
			}
		}
		
		// Delete
		if( 
		( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.NotPublished ) ) {
			// Only unpublished levels offer Delete.
			_visibleButtons.Add( deleteLevelButton );	
		}
		
		// Unsubscribe
		if( 
		_ugcLevelData.subscribtionState == UGCLevelData.SubscribtionState.Subscribed ) {
			_visibleButtons.Add( unsubscribeButton );
		}
		
		// Subscribe
		if( 
		_ugcLevelData.subscribtionState == UGCLevelData.SubscribtionState.Unsubscribed ) {
			_visibleButtons.Add( subscribeButton );
		}
		
		// Exact runtime type check, so subclasses of NewLevelData do not get the Create button.
		if( _ugcLevelData.GetType() == typeof( NewLevelData ) ) {
			_visibleButtons.Add( createButton );
		}
		
		
		for( int i = 0; i < _availableButtons.Count; i++ ) {
			// Each available button is enabled only if it was chosen above, so buttons left over
			// from a previous state are switched off.
			_availableButtons[i].gameObject.SetActive( _visibleButtons.Contains( _availableButtons[i] ) );
		}
		
		for( int i = 0; i < _visibleButtons.Count; i++ ) {
			// Buttons stack downward 0.2 units apart from y=-2.2, so the third visible button
			// (i=2) sits at y=-2.6; z is kept.
			_visibleButtons[i].transform.localPosition = new Vector3(
				-0.5f,
				-2.2f - 0.2f * i,
				_visibleButtons[i].transform.localPosition.z
			);
		}
		
		
		
		// Storage state takes precedence: a published level that is also subscribed shows the
		// Published icon, and with no matching state the icon stays hidden.
		stateSprite.renderer.enabled = false;
		
		if( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.Published ) {
			stateSprite.SetSprite( "Published" );
			stateSprite.renderer.enabled = true;
		} else if( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.NotPublished ) {
			stateSprite.SetSprite( "NotPublished" );
			stateSprite.renderer.enabled = true;
		} else if( _ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.PublishedButChanged ) {
			stateSprite.SetSprite( "ChangesNotPublished" );
			stateSprite.renderer.enabled = true;
		} else if( _ugcLevelData.subscribtionState == UGCLevelData.SubscribtionState.Subscribed ) {
			stateSprite.SetSprite( "Subscribed" );
			stateSprite.renderer.enabled = true;
		}
		
		
		
		// Cached for the change test at the top of the next call.
		_currentSubscriptionState = _ugcLevelData.subscribtionState;
		_currentRemoteStorageStage = _ugcLevelData.remoteStorageState;
	}
	
	public bool MoveUp() {
		_selectedButton--;

		setSelectedButton();
		
		// True when the selection sits on the back slot after clamping; with no visible buttons
		// index 0 is that slot, so this returns true.
		return _selectedButton > _visibleButtons.Count-1;
	}
	
	public bool MoveDown() {
		_selectedButton++;

		setSelectedButton();
		
		// With three buttons, moving down from index 2 clamps to 3 and returns true; further moves
		// stay at 3.
		return _selectedButton > _visibleButtons.Count-1;
	}

	public void SelectBack() {
		// Jumps to the back slot one past the last button.
		_selectedButton = _visibleButtons.Count;
		
		setSelectedButton();
	}
	
	private void setSelectedButton() {
		// Upper bound is Count, not Count-1, so the back slot is reachable; with 3 buttons, -1
		// becomes 0 and 5 becomes 3.
		_selectedButton = Mathf.Clamp( 
			_selectedButton, 
			0, 
			_visibleButtons.Count
		);
		
		if( _selectedButtonTweener != null )
			_selectedButtonTweener.Kill();

		// The float is tweened toward the index so the highlight in updateColors slides between
		// buttons.
		_selectedButtonTweener = HOTween.To( this, TWEEN_DURATION,
		                              new TweenParms()
		                              .Prop( "_selectedButtonFloat", (float)_selectedButton )
		                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
		                              .Ease( EaseType.EaseOutExpo )		                                      
			);
	}
	
	public override void Activate( float delay = 0 ) {
		// The back slot and an empty list do nothing here; buttons are matched by reference
		// against the public fields.
		if( _visibleButtons.Count > 0 && _selectedButton < _visibleButtons.Count ) {
			if( _visibleButtons[_selectedButton] == subscribeButton ) {
				subscribe();
			} else if( _visibleButtons[_selectedButton] == unsubscribeButton ) {
				unsubscribe();
			} else if( _visibleButtons[_selectedButton] == playButton ) {
				play();
			} else if( _visibleButtons[_selectedButton] == publishButton ) {
				publish();
			} else if( _visibleButtons[_selectedButton] == editButton ) {
				edit();
			} else if( _visibleButtons[_selectedButton] == createButton ) {
				create();
			} else if( _visibleButtons[_selectedButton] == deleteLevelButton ) {
				delete();
			}
		}
	}

	public void UpdateMouseCursorPosition( Vector2 position ) {	
		for( int i = 0; i < _visibleButtons.Count; i++ ) {
			// Compares world y against a band of ±0.1 around each button; if bands overlap the
			// last matching button wins, and a cursor outside every band leaves the selection
			// unchanged.
			if( position.y > _visibleButtons[i].transform.position.y - 0.1f ) {
				if( position.y < _visibleButtons[i].transform.position.y + 0.1f ) {
					_selectedButton = i;
					setSelectedButton();
				}
			}
		}
	}
	
	private void subscribe() {
		if( _ugcLevelData != null ) {
		
			// The spinner shows immediately rather than waiting for a state change event.
			if( _loadingIconAlphaTweener != null )
				_loadingIconAlphaTweener.Kill();
			
			_loadingIconAlphaTweener = HOTween.To( this, TWEEN_DURATION,
			                              new TweenParms()
			                              .Prop( "_loadingIconAlpha", 1f )
			                              .UpdateType( UpdateType.TimeScaleIndependentUpdate )
			                              .Ease( EaseType.EaseOutExpo )		                                      
			                              );
		
			_ugcLevelData.Subscribe();
		}
	}
	
	private void unsubscribe() {
		if( _ugcLevelData != null ) {
			_ugcLevelData.Unsubscribe();
		}
	}
	
	private void play() {
		if( _uglMenu != null ) {
			// Nothing happens if the level data cannot be produced.
			LevelData levelData = _ugcLevelData.GetLevelData();
			if( levelData != null ) {
				_uglMenu.PlayLevel( levelData );
			}
		}
	}
	
	private void edit() {
		if( _uglMenu != null ) {
			LevelData levelData = _ugcLevelData.GetLevelData();
			if( levelData != null ) {
				_uglMenu.EditLevel( levelData );
			}
		}
	}
	
	private void create() {
		_uglMenu.CreateNewLevel();
	}
	
	private void delete() {
		// Exact type check: only RemoteStorageUGCLevelData instances are passed on for deletion.
		if( _ugcLevelData.GetType() == typeof( RemoteStorageUGCLevelData ) ) {
			_uglMenu.DeleteLevel( _ugcLevelData as RemoteStorageUGCLevelData );
		}
	}
	
	private void publish() {
		_ugcLevelData.Publish();
	}

	private void handleOnStateChange() {
		// State events that arrive before details are loaded are ignored; afterwards the buttons
		// are rebuilt and the selection re-clamped, since the list may have shrunk.
		if( _ugcLevelData != null && _ugcLevelData.allDetailsSet ) {
			setVisibleButtons();
			setSelectedButton();
		}
	}
}
