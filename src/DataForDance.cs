/*
 * Stores animation data set in the FullInspector editor under one Animation category: a target
 * object with its clips and sound, speeds and tact counts for the main screen and in general, and
 * three speed arrays. It has no logic of its own; Start and Update are empty, so the fields exist
 * for other components to read.
 */
using UnityEngine;

public class DataForDance : FullInspector.BaseBehavior
{
	[FullInspector.InspectorCategory("Animation")]
    public GameObject animaObject;
	[FullInspector.InspectorCategory("Animation")]
    public AnimationClip[] animaClips;
    [FullInspector.InspectorCategory("Animation")]
    public float animaSpeedMainScreenMode;
    [FullInspector.InspectorCategory("Animation")]
    public int amountOfTactMainScreenMode;
    [FullInspector.InspectorCategory("Animation")]
    public float[] animaSpeed;
    [FullInspector.InspectorCategory("Animation")]
    public float[] animaSpeedSecondSound;
    [FullInspector.InspectorCategory("Animation")]
    public float[] animaSpeedThirdSound;
	[FullInspector.InspectorCategory("Animation")]
    public AudioClip animaSound;
    [FullInspector.InspectorCategory("Animation")]
    public int amountOfTact;
    

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
