/*
 * A ButtonWidget for the dance screen that carries a type, a color and an optional tap animation
 * set in the inspector. SelectBtn and UnselectBtn only flip the private isSelect flag, and only
 * when both animAfterTap and animGo are assigned. The three overrides pass straight to the base
 * class.
 */
using Beldero;
using Beldero.Utils;
using FullInspector;
using UnityEngine;

public class DanceButton: ButtonWidget
{
    [InspectorCategory("Dance")]
    public DanceButtonType btnType;
    
    [InspectorCategory("Dance")]
    public Color color;
    [InspectorCategory("Dance")]
    public AnimationClip animAfterTap;
    [InspectorCategory("Dance")]
    public GameObject animGo;

    private bool isSelect;

    public void SelectBtn()
    {
        if (!animAfterTap || !animGo)
            return;
        isSelect = true;
    }

    public void UnselectBtn()
    {
        if (!isSelect)
            return;
        if (!animAfterTap || !animGo)
            return;
        isSelect = false;
    }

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
    
    
}
