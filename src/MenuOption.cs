/*
 * A selectable menu entry that fades its text meshes, sprites and material colors and scales
 * itself with HOTween. Awake makes every part transparent, so an option stays invisible until
 * Show, Select, Deselect or Activate runs doTweens. doTweens first kills any running tweens on the
 * same parts. The label is pushed to the first text mesh every frame. The hat methods use the
 * first sprite as a hat picture.
 */
using System;

using UnityEngine;
using Holoville.HOTween;

[Serializable]
public class MenuOption : MonoBehaviour
{
	public const float TWEEN_DURATION = 0.25f;

	/// <summary>
	/// Unity stores enum fields as their integer value, so inserting or reordering entries changes
	/// the action of options already set up in scenes.
	/// </summary>
	public enum Action
	{
		RequestUserSignIn,
		Resume,
		Restart,
		GoToLevelSelect,
		Back,
		Quit,
		ShowOptionsMenu,
		ShowHatsMenu,
		MusicVolume,
		SFXVolume,
		ShowHelp,
		ShowUserGeneratedLevels,
		ToggleFullscreen,
		NotInUseAnymore,
		ShowMyLevels,
		ShowSubscribedLevels,
		ShowFriendsLevels,
		ShowMostPopularLevels,
		ShowMostSubscribedLevels,
		ShowMostRecentLevels,
		ShowMyPublishedLevels,
		CreateNewLevel,
		RateUp,
		RateDown,
		GoToLevelCreator,
		DeleteAllCloudData,
		OpenWorkshopPage,
		MouseSensitivity,
		UseSplitKeyboard
	}
    public Action action;
    public string label;
    public bool isHeader;
	public tk2dSprite deleteButton, insertButton;
	public GameObject[] multiplayerElements;

	private tk2dTextMesh[] _textMeshes;
	private tk2dSprite[] _sprites;
    private MeshRenderer[] _meshRenderers;
	private tk2dSpriteAnimator _animator;
	public tk2dSpriteAnimator animator
	{
		get { return _animator; }
	}

	public virtual void Awake ()
    {
        // Parts are cached once here; children added later are not faded.
        _textMeshes = GetComponentsInChildren<tk2dTextMesh>();
        for (int i = 0; i < _textMeshes.Length; i++)
            _textMeshes[i].color = new Color(1f, 1f, 1f, 0);
        setLabel();
        _sprites = GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < _sprites.Length; i++)
            _sprites[i].color = new Color(1f, 1f, 1f, 0);
        _meshRenderers = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < _meshRenderers.Length; i++)
        {
            // Only materials with a _Color property are faded.
            if (_meshRenderers[i].sharedMaterial.HasProperty("_Color"))
            {
                Color col = _meshRenderers[i].material.color;
                _meshRenderers[i].material.color = new Color(col.r, col.g, col.b, 0f);
            }
        }
		_animator = GetComponentInChildren<tk2dSpriteAnimator>();
    }
    
    void Update ()
    {
		setLabel();
    }
    
    private void setLabel ()
    {
        // Only the first text mesh carries the label; an empty label leaves the mesh's existing
        // text.
        if (_textMeshes.Length > 0 && _textMeshes[0].text != label && label != string.Empty)
        {
            _textMeshes[0].text = label;
            _textMeshes[0].Commit();
        }
    }
    
    private void killTweens ()
    {
		if (_textMeshes != null)
        	for (int i = 0; i < _textMeshes.Length; i++)
	            HOTween.Kill(_textMeshes[i]);
		if (_sprites != null)
	        for (int i = 0; i < _sprites.Length; i++)
	            HOTween.Kill(_sprites[i]);
		if (_meshRenderers != null)
	        for (int i = 0; i < _meshRenderers.Length; i++)
	        {
	            HOTween.Kill(_meshRenderers[i]);
	            if (_meshRenderers[i].sharedMaterial.HasProperty("_Color"))
	                HOTween.Kill(_meshRenderers[i].sharedMaterial);
	        }
        HOTween.Kill(transform);
    }
    
    private Color setAlpha (Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    private void doTweens (float delay, float alpha, float scale = -1)
    {
        // Killing first keeps a new fade from fighting one still running.
        killTweens();
		
        for (int i = 0; i < _textMeshes.Length; i++)
            HOTween.To(_textMeshes[i], TWEEN_DURATION, new TweenParms().Delay(delay).Prop("color", 
                new Color(1f, 1f, 1f, alpha)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutQuad));
        for (int i = 0; i < _sprites.Length; i++)
            HOTween.To(_sprites[i], TWEEN_DURATION, new TweenParms().Delay(delay).Prop("color", 
                new Color(1, 1, 1, alpha)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutQuad));
        for (int i = 0; i < _meshRenderers.Length; i++)
            if (_meshRenderers[i].sharedMaterial.HasProperty("_Color"))
                HOTween.To(_meshRenderers[i].sharedMaterial, TWEEN_DURATION, new TweenParms().Delay(delay)
                    .Prop("color", setAlpha(_meshRenderers[i].sharedMaterial.color, alpha))
                    .UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutQuad));
        // A negative scale leaves the size untouched.
        if (scale >= 0)
            HOTween.To(transform, TWEEN_DURATION, new TweenParms().Delay(delay).Prop("localScale", 
                new Vector3(scale, scale, scale)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutBack));
    }
	
	public virtual void Show(Player player, bool isSelected, float delay = 0)
	{
		// Keyboard-and-mouse players see key prompts; any other controller gets gamepad button
		// prompts.
		if (deleteButton != null)
			deleteButton.SetSprite(player.controller.controllerType == 
				Controller.ControllerType.KeyboardAndMouse ? "xkey" : "xb1xbutton");
		if (insertButton != null)
			insertButton.SetSprite(player.controller.controllerType == 
				Controller.ControllerType.KeyboardAndMouse ? "hkey" : "xb1ybutton");
		if (isSelected)
			Select(delay);
		else
			Deselect(delay);
	}
	
    public virtual void Hide (float delay = 0)
    {
        // Fades out at normal scale.
        doTweens(delay, 0, 1);
    }
    
    public virtual void Select (float delay = 0)
    {
        doTweens(delay, 1, 1.2f);
    }

    public virtual void Deselect (float delay = 0)
    {
        // Headers dim to 0.5 alpha and other options to 0.25, both at scale 1; Select uses alpha 1
        // and scale 1.2.
        doTweens(delay, isHeader ? 0.5f : TWEEN_DURATION, 1);
    }
    
    public virtual void Activate (float delay = 0)
    {
        doTweens(delay, 1, 1);
    }
    
    #region hat menu methods
    public int GetHat()
    {
        // Returns -1 when there is no sprite.
        if (_sprites.Length > 0)
            return _sprites[0].spriteId;
        else
            return -1;
    }
    
    public void SetHat(int hatNumber)
    {
        if (_sprites.Length > 0)
        {
            tk2dSprite sprite = _sprites[0];
            sprite.SetSprite(hatNumber);
            if (isHeader)
            {
                // scale sprite to parent
                sprite.transform.localScale = new Vector3(1, 1, sprite.transform.localScale.z);
                Vector3 parentSize = sprite.transform.parent.renderer.bounds.size;
                Vector3 hatSize = sprite.renderer.bounds.size;
                // Fits the larger side to the parent: a 2x1 hat in a 1x1 parent gets 0.5, times
                // the sprite's own scale.
                float scale = hatSize.x > hatSize.y ? parentSize.x / hatSize.x : parentSize.y / hatSize.y;
                sprite.transform.localScale = new Vector3(scale * sprite.scale.x, scale * sprite.scale.y, sprite.transform.localScale.z);
                // offset to center
                Vector3 parentCenter = sprite.transform.parent.renderer.bounds.center;
                Vector3 hatCenter = sprite.renderer.bounds.center;
                // Shifts by the center difference in x and y only, keeping depth.
                sprite.transform.position += new Vector3(parentCenter.x - hatCenter.x, parentCenter.y - hatCenter.y, 0);
            }
        }
    }
    #endregion
}
