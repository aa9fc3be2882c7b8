/*
 * Dresses a ragdoll in the selected skater's sprites when it starts, then plays a one-off face.
 * Two seconds in, the head switches to the "_New_Head4" variant and the speech bubble shows for
 * one second, then both revert.
 */
using System.Collections;
using UnityEngine;

public class RagdollAnim : MonoBehaviour {

	public GameObject Bubble;

	public tk2dSprite Head;
	public tk2dSprite Torso;
	public tk2dSprite ArmTop1;
	public tk2dSprite ArmBottom1;
	public tk2dSprite ArmTop2;
	public tk2dSprite ArmBottom2;

	int currentCharNr;

	// Use this for initialization
	void Start()	{

		currentCharNr = GameManager.Instance.CurrentSelectedSkater;

		// The bubble starts hidden so that only SpecialFace shows it.
		Bubble.SetActive( false );

		StartCoroutine(SpecialFace());

		Head.SetSprite("Skater" + currentCharNr + "_New_Head");
		Torso.SetSprite("Skater" + currentCharNr + "_New_Torso");
		ArmTop1.SetSprite("Skater" + currentCharNr + "_New_ArmTop");
		// Both arms share the same top and bottom sprite names; with skater 2 every name is built
		// as "Skater2_New_...".
		ArmTop2.SetSprite("Skater" + currentCharNr + "_New_ArmTop");
		ArmBottom1.SetSprite("Skater" + currentCharNr + "_New_ArmBottom");
		ArmBottom2.SetSprite("Skater" + currentCharNr + "_New_ArmBottom");
    	
    }
 
	
    IEnumerator SpecialFace()
    {
        yield return new WaitForSeconds(2);
        Head.SetSprite("Skater" + currentCharNr + "_New_Head4");
        Bubble.SetActive( true );
        yield return new WaitForSeconds(1);
        Head.SetSprite("Skater" + currentCharNr + "_New_Head");
        Bubble.SetActive( false );
        
    }

	// Update is called once per frame
	void Update () {
	
	}
}
