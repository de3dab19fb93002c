/*
 * Adds a select/unselect animation to a button widget. Selecting rewinds animAfterTap on animGo
 * and plays it; unselecting plays the same clip again with a -1 argument. The isSelect flag keeps
 * unselect from running unless a select came first, and both actions do nothing without a clip and
 * a target. The touch overrides only call the base widget.
 */
using Beldero.Utils;
using UnityEngine;

public class DrawingButton : ButtonWidget 
{
	[FullInspector.InspectorCategory("Drawing")]
    public ButtonType btnType;

    [FullInspector.InspectorCategory("Drawing")]
    public Color color;

	[FullInspector.InspectorCategory("Drawing")]
    public AnimationClip animAfterTap;

	[FullInspector.InspectorCategory("Drawing")]
    public GameObject animGo;

    bool isSelect;

	#region Custom_Function
    public void SelectBtn()
    {
        if (!animAfterTap || !animGo)
        {
            return;
        }
        // Rewinding to time 0 makes every select start the clip from its beginning, even when it
        // was mid-play.
        var bounceAnimationState = animGo.GetComponent<Animation>()[animAfterTap.name];
        bounceAnimationState.time = 0;
        Anim.PlayWithSound(animGo, animAfterTap.name);
        isSelect = true;
    }

    public void UnselectBtn()
    {
        if (!isSelect)
        {
            return;
        }
        if (!animAfterTap || !animGo)
        {
            return;
        }
        Anim.PlayWithSound(animGo, animAfterTap.name, -1); 
        isSelect = false;
    }
    #endregion
    #region MonoEvengts
    protected override void Awake()
    {
        base.Awake();

    }
    protected override void DoTouch()
    {
        base.DoTouch();
    }
    protected override bool DoBreakTouch()
    {
        return base.DoBreakTouch();
    }
    #endregion
}
