/*
 * Plays short scripted cutscenes between the captain and one other character. ShowIntro maps a
 * scene key to a coroutine. The coroutine spawns the captain on the left and, in most scenes, a
 * second character prefab from Resources on the right, with both parented to this object. It then
 * steps through timed lines of text and animation calls. All text goes through SetText, which
 * writes the same string to the Text mesh and its Shadow mesh. Every scene ends by destroying this
 * object, which also removes the spawned characters; SkipIntro does the same at any point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dialogue : MonoBehaviour {

	/// <summary>
	/// Instantiated once per scene as the left-hand speaker; it must carry a Captain component,
	/// since every scene calls GetComponent&lt;Captain&gt;() and then uses the result.
	/// </summary>
	public GameObject CaptainPrefab;

    public TextMesh Text;
    public TextMesh Shadow;
    
    /// <summary>
    /// Both meshes go on the "UI Alerts" layer with the text one step above its shadow (112 over
    /// 111), so the shadow copy always draws just beneath the visible line.
    /// </summary>
    void Awake()
    {
        Text.GetComponent<Renderer>().sortingLayerName = "UI Alerts";
        Text.GetComponent<Renderer>().sortingOrder = 112;
        Shadow.GetComponent<Renderer>().sortingLayerName = "UI Alerts";
        Shadow.GetComponent<Renderer>().sortingOrder = 111;
    }

    /// <summary>
    /// Keeps the two meshes in step so the shadow never shows a different line; the scenes pass
    /// string.Empty to blank both between speakers.
    /// </summary>
    public void SetText(string text)
    {
        Text.text = text;
        Shadow.text = text;
    }

	/// <summary>
	/// The match is exact and case-sensitive. A key with no case starts nothing, and the object is
	/// then never destroyed by a scene. Calling this twice starts two coroutines that write to the
	/// same text meshes.
	/// </summary>
	public void ShowIntro(string name)
	{
        switch (name)
        {
            case ("Crusty"):
                StartCoroutine(PlayCrustyIntro());
                break;
            case ("Roger"):
                StartCoroutine(PlayRogerIntro());
                break;
            case ("LittlePete"):
                StartCoroutine(PlayPeteIntro());
                break;
            case ("RogerGem"):
                StartCoroutine(PlayRogerGemIntro());
                break;
            case ("MrWeb"):
                StartCoroutine(PlayMrWebIntro());
                break;
            case ("Explorer"):
                StartCoroutine(PlayExplorerIntro());
                break;
            case ("ExplorerGateOpen"):
                StartCoroutine(PlayExplorerGateOpen());
                break;
            case ("MysteryCaveLava"):
                StartCoroutine(PlayLavaDialogue());
                break;
            case ("Skeleton"):
                StartCoroutine(PlaySkeletonDialogue());
                break;
            case ("Simon"):
                StartCoroutine(PlaySimonDialogue());
                break;
        }

	}

	/// <summary>
	/// Destroying the object also destroys the characters parented to it and stops the running
	/// scene coroutine, because coroutines end with the MonoBehaviour that started them.
	/// </summary>
	public void SkipIntro()
	{
		Destroy(this.gameObject);
	}

    /// <summary>
    /// Lasts about 32 seconds in total (3+1+4+1+3+1+3+1+2+1+2+2+1+3+1+1.5+1.5). It mostly follows
    /// the pattern of showing a line, animating the speaker, waiting, clearing the text, and
    /// pausing 1 second before the next speaker.
    /// </summary>
    IEnumerator PlayCrustyIntro()
	{
		// Loads the right-hand character from the Resources folder. The prefab must exist at this
		// path and be a GameObject, or the cast gives null and the scene cannot continue.
		GameObject crustyObj = Instantiate(Resources.Load("LevelMap/Crusty") as GameObject);
		// The character is parented before localPosition is set, so its coordinates are relative
		// to this object: the guest sits at x = +1.87 and the captain mirrors it at x = -1.87,
		// both at the same height.
		crustyObj.transform.parent = this.transform;
        crustyObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        // The captain is shrunk to 80% in x and y while z stays at 1, matching the scale used in
        // every scene.
        pirateInstance.transform.localScale = new Vector3(0.8f,0.8f,1f);
		var captain = pirateInstance.GetComponent<Captain>();
		var crusty = crustyObj.GetComponent<Crusty>();

		SetText("Zzz…zz…z.");
		// The same "Zzz" line is shown again later without another Sleep call.
		crusty.Sleep(20f);
		yield return new WaitForSeconds(3f);
		SetText(string.Empty);

		yield return new WaitForSeconds(1f);
		captain.Mumble(6);
		SetText("I don’t think he will\r\n\r\nmove any time soon.");
		yield return new WaitForSeconds(4f);
		SetText(string.Empty);

		yield return new WaitForSeconds(1f);
		captain.Mumble(5);
		SetText("Hello? What are\r\n\r\nyou doing here?");
		yield return new WaitForSeconds(3f);
		SetText(string.Empty);

		yield return new WaitForSeconds(1f);
		SetText("Zzz…zz…z.");
		yield return new WaitForSeconds(3f);
		SetText(string.Empty);

		yield return new WaitForSeconds(1f);
		captain.Mumble(2);
		SetText("Wake up and get\r\nout of my way!\r\n\r\nI have treasure to find.");
		yield return new WaitForSeconds(2f);
		SetText(string.Empty);
		// The captain turns angry only after his line is cleared, so the reaction plays in the
		// 1-second gap before Crusty answers.
		captain.Angry();

		yield return new WaitForSeconds(1f);
		crusty.AngryIdle();
		yield return new WaitForSeconds(2f);
        crusty.Mumble(0,true);
		SetText("I’m Crusty, and\r\nyou’ve ruined my sleep!");
		yield return new WaitForSeconds(2f);
		SetText(string.Empty);

		yield return new WaitForSeconds(1f);
		crusty.AngryIdle();
		captain.Idle();
		captain.Mumble(3);
		SetText("I guess I’ll just\r\nhave to push through.");
		yield return new WaitForSeconds(3f);
		captain.Idle();
		captain.Angry();
		SetText(string.Empty);

		yield return new WaitForSeconds(1f);
        crusty.Mumble(1,true);
		SetText("Let’s see\r\nwhat you’ve got!");
		// Crusty's last line is never cleared; it stays on screen for the final 3 seconds until
		// the object is destroyed.
		yield return new WaitForSeconds(1.5f);
		crusty.AngryIdle();

		yield return new WaitForSeconds(1.5f);
		// Destroy takes effect at the end of the frame, so the following yield is still reached,
		// and the coroutine is not resumed after the object is gone.
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// Lasts about 21.5 seconds (0.5+1+2+3.5+3+2.5+2.5+3+3.5). Unlike the Crusty scene, lines are
	/// never blanked; each SetText simply replaces the previous one.
	/// </summary>
	IEnumerator PlayRogerIntro()
	{
        GameObject rogerObj = Instantiate(Resources.Load("LevelMap/Roger") as GameObject);
        rogerObj.transform.parent = this.transform;
        rogerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
		pirateInstance.transform.localScale = new Vector3(0.8f,0.8f,1f);
		var captain = pirateInstance.GetComponent<Captain>();
		var roger = rogerObj.GetComponent<RogerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Turn back.\r\n\r\nThe bridge ahead\r\n\r\nis raised.");
		roger.Mumble(0);

		yield return new WaitForSeconds(1f);
		// The captain plays this call with no text of his own while Roger's opening line stays up,
		// then returns to idle 2 seconds later.
		captain.Spell("o5",false);
		yield return new WaitForSeconds(2f);
		captain.Idle();
		SetText("A mighty pirate\r\n\r\ncame and took\r\n\r\nthe Red Jewel from\r\n\r\nthe stone idol’s mouth.");
		roger.Mumble(2);

		yield return new WaitForSeconds(3.5f);
		SetText("Without it you\r\n\r\ncan’t do anything\r\n\r\nwith the bridge so\r\n\r\nI’m stuck here.");
		roger.Mumble(3);

		yield return new WaitForSeconds(3f);
		SetText("Har har har...");
		// Clears any pending "idle" trigger on the captain's Animator so it cannot be consumed and
		// cut the laugh short.
		captain.GetComponent<Animator>().ResetTrigger("idle");
		captain.LaughHarHarHar();

		yield return new WaitForSeconds(2.5f);
		SetText("mighty pirate, you say?");
		captain.Mumble(1);

		yield return new WaitForSeconds(2.5f);
		SetText("I fear no man\r\n\r\nor beast!\r\n\r\nWhere can I find him?");
		captain.Mumble(2);

		yield return new WaitForSeconds(3f);
		SetText("Well, if you’re\r\n\r\nso brave,\r\n\r\nhead north-west,\r\n\r\npast Skull Peak.");
		roger.Mumble(3);

		yield return new WaitForSeconds(3.5f);
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// Lasts about 20.7 seconds (0.5+0.5+1+2.5+1+1+2.5+3.5+3.5+2.2+2.5).
	/// </summary>
	IEnumerator PlayPeteIntro()
	{
		GameObject peteObj = Instantiate(Resources.Load("LevelMap/LittlePete") as GameObject);
        peteObj.transform.parent = this.transform;
        peteObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        var captain = pirateInstance.GetComponent<Captain>();
        var littlePete = peteObj.GetComponent<LittlePete>();

		yield return new WaitForSeconds(0.5f);
		SetText("Huh?!");
		// Pete's surprise lasts only 0.5 seconds before the text clears and he returns to idle.
		littlePete.Surprise();

		yield return new WaitForSeconds(0.5f);
		SetText(string.Empty);
		littlePete.Idle();

		yield return new WaitForSeconds(1f);
		SetText("I’m here for\r\n\r\nthe Red Jewel.\r\n\r\nGive it up!");
		captain.Mumble(1);
		
		yield return new WaitForSeconds(2.5f);
		SetText("Harr, harr, harr!!! ");
		littlePete.Laugh();

		yield return new WaitForSeconds(1f);
		SetText(string.Empty);

		yield return new WaitForSeconds(1f);
		SetText("You think you\r\n\r\ncan take it from me?");
		littlePete.Mumble(0);

		yield return new WaitForSeconds(2.5f);
		SetText("I do and I will.");
		captain.Mumble(3);

		yield return new WaitForSeconds(3.5f);
		SetText("Tough luck.\r\n\r\nIt’s locked in that chest,\r\n\r\nand I have the only key.");
		littlePete.Mumble(4);

		yield return new WaitForSeconds(3.5f);
		// This line stays up through the captain's angry pose until the object is destroyed 4.7
		// seconds later.
		SetText("Challenge accepted!\r\n\r\nYaarrrr!");
		captain.Mumble(6);
		
		yield return new WaitForSeconds(2.2f);
		captain.Angry();

		yield return new WaitForSeconds(2.5f);
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// Uses the same Roger prefab as PlayRogerIntro but is only two lines long, about 6.5 seconds
	/// (0.5+3+3).
	/// </summary>
	IEnumerator PlayRogerGemIntro()
	{
        GameObject rogerObj = Instantiate(Resources.Load("LevelMap/Roger") as GameObject);
        rogerObj.transform.parent = this.transform;
        rogerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        var captain = pirateInstance.GetComponent<Captain>();
        var roger = rogerObj.GetComponent<RogerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Hurry, hurry!\r\n\r\nPut the jewel back\r\n\r\non the idol\r\n\r\nso we can get across!");
		roger.Mumble(2);

		yield return new WaitForSeconds(3f);
		SetText("Fine. Hang on.");
		captain.Mumble(2);

		yield return new WaitForSeconds(3f);
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// Lasts about 26.4 seconds (0.5+0.9+3.2+3.9+3.8+3.6+2.9+3.4+1.6+2.6).
	/// </summary>
	IEnumerator PlayMrWebIntro()
	{
        GameObject mrWebObj = Instantiate(Resources.Load("LevelMap/MrWeb") as GameObject);
        mrWebObj.transform.parent = this.transform;
        mrWebObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        var captain = pirateInstance.GetComponent<Captain>();
        var mrWeb = mrWebObj.GetComponent<MrWeb>();

		yield return new WaitForSeconds(0.5f);
		SetText("Huh?!");
		mrWeb.Surprise();

		yield return new WaitForSeconds(0.9f);
		SetText("Why’s he here\r\n\r\nso soon!?\r\n\r\nGood job I locked\r\n\r\nthe gate behind me!");
		mrWeb.Mumble(0);

		yield return new WaitForSeconds(3.2f);
		SetText(" Mr Web!\r\n\r\nWhat are you doing\r\n\r\non MY TREASURE ISLAND?!");
		captain.Mumble(3);

		yield return new WaitForSeconds(3.9f);
		// As in the Roger scene, the idle trigger is reset first so Angry is not overridden by an
		// earlier queued idle.
		captain.GetComponent<Animator>().ResetTrigger("idle");
		captain.Angry();
		SetText("I’ve got a good\r\n\r\nlead on the treasure\r\n\r\n in Mystery Cave. ");
		mrWeb.Mumble(2);

		yield return new WaitForSeconds(3.8f);
		SetText("But you aren’t\r\n\r\ngetting near it!\r\n\r\nThe Stone Gate is locked!");
		mrWeb.Mumble(3);

		yield return new WaitForSeconds(3.6f);
		SetText("I won’t let\r\n\r\nthis stand!");
		captain.Mumble(0);

		yield return new WaitForSeconds(2.9f);
		captain.Angry();
		SetText("And what are\r\n\r\nyou going to do?\r\n\r\nI threw away the key!");
		mrWeb.Mumble(4);

		yield return new WaitForSeconds(3.4f);
		SetText("Yo-ho-ho!\r\n\r\nA challenge, eh?!");
		// The laugh and the following Mumble share one line of text; the Mumble starts 1.6 seconds
		// into it.
		captain.LaughLong();

		yield return new WaitForSeconds(1.6f);
		captain.Mumble(1);

		yield return new WaitForSeconds(2.6f);
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// Lasts about 22.5 seconds (0.5+1.5+2.9+4.2+2.5+4.8+1.5+4.6). Twice a single captain line gets
	/// two actions, a pose and then a Mumble 1.5 seconds later, under the same text.
	/// </summary>
	IEnumerator PlayExplorerIntro()
	{
        GameObject explorerObj = Instantiate(Resources.Load("LevelMap/Explorer") as GameObject);
        explorerObj.transform.parent = this.transform;
        explorerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        var captain = pirateInstance.GetComponent<Captain>();
        var explorer = explorerObj.GetComponent<ExplorerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Aha!\r\n\r\nWhat’s going on here?");
		captain.SayAha(0);
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(0);

		yield return new WaitForSeconds(2.9f);
		SetText("Yikes, not so loud!\r\n\r\nHere be monsters about,\r\n\r\nmate...shhh.");
		explorer.Mumble(2);

		yield return new WaitForSeconds(4.2f);
		SetText("Monsters?\r\n\r\nWhat monsters?");
		captain.Mumble(1);

		yield return new WaitForSeconds(2.5f);
		SetText("Fiends that smashed\r\n\r\nthis magic lock and\r\n\r\ntook the jewels from it!");
		explorer.Mumble(3);

		yield return new WaitForSeconds(4.8f);
		SetText("Arr,\r\n\r\nstorms and blazes!\r\n\r\nBy Neptune’s beard,\r\n\r\nI’ll get them back!");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(4);

		yield return new WaitForSeconds(4.6f);
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// Lasts about 17.9 seconds (0.5+1.5+2.9+4.2+1.5+2.5+4.8). It uses the same prefab and layout
	/// as PlayExplorerIntro.
	/// </summary>
	IEnumerator PlayExplorerGateOpen()
	{
        GameObject explorerObj = Instantiate(Resources.Load("LevelMap/Explorer") as GameObject);
        explorerObj.transform.parent = this.transform;
        explorerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        var captain = pirateInstance.GetComponent<Captain>();
        var explorer = explorerObj.GetComponent<ExplorerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Aha!\r\n\r\nI have found\r\n\r\nthe missing jewels.");
		captain.SayAha(0);
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(0);

		yield return new WaitForSeconds(2.9f);
		SetText("I’m impressed!\r\n\r\nBut your journey\r\nisn’t over...");
		explorer.Mumble(2);

		yield return new WaitForSeconds(4.2f);
		SetText("Arr,\r\n\r\nWhat else awaits me?");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(1);

		yield return new WaitForSeconds(2.5f);
		SetText("Deadly lava\r\nblocks the way.\r\n\r\nBut maybe YOU can\r\nclear the path!");
		explorer.Mumble(4);

		yield return new WaitForSeconds(4.8f);
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// The only scene with no second character, so nothing is loaded from Resources. It lasts about
	/// 12.3 seconds (0.5+1.5+2.9+2.9+4.5).
	/// </summary>
	IEnumerator PlayLavaDialogue()
	{
        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        var captain = pirateInstance.GetComponent<Captain>();

		yield return new WaitForSeconds(0.5f);
		SetText("Aha!\r\n\r\nThis must be\r\nthe deadly lava.\r\n\r\nLooks dangerous!");
		captain.SayAha(0);
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(0);

		yield return new WaitForSeconds(2.9f);
		// The second Mumble runs with no new text, so the first line stays visible for 7.3 seconds
		// in total.
		captain.Mumble(1);

		yield return new WaitForSeconds(2.9f);
		SetText("Maybe I can find\r\n\r\na way to open\r\n\r\nthat dam...");
		captain.Mumble(2);

		yield return new WaitForSeconds(4.5f);
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// Loads the Skeleton prefab into the right-hand slot and reads an ExplorerHead component from
	/// it. No call is made on that component here. The scene lasts about 14.6 seconds
	/// (0.5+1.5+2.2+2.4+3+1+4).
	/// </summary>
	IEnumerator PlaySkeletonDialogue()
	{
        GameObject explorerObj = Instantiate(Resources.Load("LevelMap/Skeleton") as GameObject);
        explorerObj.transform.parent = this.transform;
        explorerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        var captain = pirateInstance.GetComponent<Captain>();
        var explorer = explorerObj.GetComponent<ExplorerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Arrrrr!\r\n\r\nAn undead skeleton!\r\n\r\nPrepare for defeat\r\nye evil scallywag!");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(0);

		yield return new WaitForSeconds(2.2f);
		captain.Mumble(1);

		yield return new WaitForSeconds(2.4f);
		// The skeleton's silent reply is shown as plain text with no animation call on either
		// character.
		SetText("...");

		yield return new WaitForSeconds(3f);
		SetText("Haha...Dead men tell\r\nno tales I suppose!");
		captain.LaughShort();
		yield return new WaitForSeconds(1f);
		captain.Mumble(2);
		
		yield return new WaitForSeconds(4f);
		Destroy(this.gameObject);
		yield return null;
	}

	/// <summary>
	/// Loads the Simon prefab and animates it through its ExplorerHead component. The scene lasts
	/// about 15.4 seconds (0.5+2.9+4.2+1.5+2.5+3.8).
	/// </summary>
	IEnumerator PlaySimonDialogue()
	{
        GameObject explorerObj = Instantiate(Resources.Load("LevelMap/Simon") as GameObject);
        explorerObj.transform.parent = this.transform;
        explorerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0f);

        GameObject pirateInstance = Instantiate(CaptainPrefab);
        pirateInstance.transform.parent = this.transform;
        pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0f);
        pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        var captain = pirateInstance.GetComponent<Captain>();
        var explorer = explorerObj.GetComponent<ExplorerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Scurvy Simon!\r\n\r\nWe meet again…");
		captain.Mumble(0);

		yield return new WaitForSeconds(2.9f);
		SetText("Stay back Le Match,\r\n\r\nI got here first!");
		explorer.Mumble(2);

		yield return new WaitForSeconds(4.2f);
		SetText("Move it, Simon\r\n\r\nI need to pull\r\nthat lever.");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(1);

		yield return new WaitForSeconds(2.5f);
		SetText("Then prepare to\r\ntaste steel!");
		explorer.Mumble(4);

		yield return new WaitForSeconds(3.8f);
		Destroy(this.gameObject);
		yield return null;

	}
}
