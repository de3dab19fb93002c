/*
 * Radio button widget that moves a dot through three x positions on each touch: Dot_out plays,
 * then after its length the dot moves to the next position and Dot_in plays.
 */
using Beldero.Utils;
using UnityEngine;

public class MelodyButton : ButtonWidget
{
    [FullInspector.InspectorCategory("Action")]
    public GameObject dot;
    int numPos;
    private float[] positionsDot = { -60f, 0f, 56f };

	#region unity_functions
    /// <summary>
    /// Описывает рабоу кнопки радио. Делает исчезновение точки - меняет позицию трека - делает появление точки.
    /// </summary>
	void MoveDot()
	{
		// numPos cycles 0→1→2→0 from a start of 0, so successive touches place the dot at x 0, 56,
		// -60, then 0 again.
		if (numPos >= 0 && numPos <= 1)
		{
			numPos++;
		}
		else
		{
			numPos = 0;
		}
		dot.transform.localPosition = new Vector3(positionsDot[numPos],
		dot.transform.localPosition.y, dot.transform.localPosition.z);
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
        AnimBasic animOutDot = Anim.PlayWithSound(dot, "Dot_out");

        StartCoroutine(MgCoroutineHelper.WaitThenCallback(animOutDot.length, delegate()
        {
            MoveDot();
            Anim.PlayWithSound(dot, "Dot_in");
        }));
    }
	protected override bool DoBreakTouch ()
	{
        return base.DoBreakTouch();
	}
    #endregion
}
