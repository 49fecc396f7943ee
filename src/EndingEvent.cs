/*
 * Plays the ending scene: a crowd of NPCs, an idle wait, and a scripted walk of the player once
 * they pass a set x position. Start picks the side data for the selected play side and hides the
 * NPC matching that side's recent character. Each Update first refills any NPC slot that has
 * become null with a fresh prefab at a random spot, then advances a three-step state machine,
 * _WAIT, _CONTROL and _END, whose last step forces the player's moves, removes the weapon, calls
 * Laugh and tells the StageManager the stage is cleared. OnEventFail disables the component to
 * halt it.
 */
using UnityEngine;

public class EndingEvent : MonoBehaviour
{
    private GameObject stage;
    private GameObject player;
    enum EVENT_PROGRESS_STATE
    {
        _WAIT = 0,
        _CONTROL = 1,
        _END = 2,
    }
    private EVENT_PROGRESS_STATE currentProgressState;
    private float waitTime = 2f;
    private float eventRunningTime = 0f;
    private float lastEventTime = -1f;
    public GameObject spawnAreaMin;
    public GameObject spawnAreaMax;
    public GameObject[] NPCObjectList;
    private bool upstair = false;

    // Use this for initialization
    void Start()
    {
        stage = GameObject.Find("Stage");
        player = GameObject.Find("Player");

        SIDEDATA sideData = null;
        if (GameplayDataManager.selectedPlaySide == "A")
        {
            sideData = GameplayDataManager.sideAData;
        }
        else if (GameplayDataManager.selectedPlaySide == "B")
        {
            sideData = GameplayDataManager.sideBData;
        }

        // The character names map to NPCObjectList indices 0 to 9 in this order, the same order
        // Update uses to load prefabs; the matching NPC is set inactive, not destroyed, so it is
        // not null and Update does not respawn it.
        switch (sideData.recentCharacter)
        {
            case "Accusation Man":
                NPCObjectList[0].SetActive(false);
                break;
            case "D.O.G.":
                NPCObjectList[1].SetActive(false);
                break;
            case "Doctor":
                NPCObjectList[2].SetActive(false);
                break;
            case "Governor":
                NPCObjectList[3].SetActive(false);
                break;
            case "White Wizard":
                NPCObjectList[4].SetActive(false);
                break;
            case "CEO":
                NPCObjectList[5].SetActive(false);
                break;
            case "Princess":
                NPCObjectList[6].SetActive(false);
                break;
            case "Psychic":
                NPCObjectList[7].SetActive(false);
                break;
            case "Special Force":
                NPCObjectList[8].SetActive(false);
                break;
            case "Coffee Mania":
                NPCObjectList[9].SetActive(false);
                break;
            default:
                break;
        }

    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < NPCObjectList.Length; i++)
        {
            // Unity's overloaded null check is also true for an NPC that has been destroyed, so a
            // destroyed crowd member is replaced on the next frame.
            if (NPCObjectList[i] == null)
            {
                GameObject NPCObject = null;
                switch (i)
                {
                    case 0:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/Accusation Man", typeof(GameObject)));
                        break;
                    case 1:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/D.O.G.", typeof(GameObject)));
                        break;
                    case 2:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/doctor", typeof(GameObject)));
                        break;
                    case 3:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/Governor", typeof(GameObject)));
                        break;
                    case 4:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/White Wizard", typeof(GameObject)));
                        break;
                    case 5:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/CEO", typeof(GameObject)));
                        break;
                    case 6:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/Princess", typeof(GameObject)));
                        break;
                    case 7:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/Psychic", typeof(GameObject)));
                        break;
                    case 8:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/Special Force", typeof(GameObject)));
                        break;
                    case 9:
                        NPCObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ending/Coffee Mania", typeof(GameObject)));
                        break;
                }

                Vector3 pos = Vector3.zero;
                // x is uniform in 0..11; the integer Range(0, 3) excludes 3, so z is one of three
                // depth lanes, -0.5, -1 or -1.5, and the default case never runs.
                pos.x = Random.Range(0f, 11f);
                pos.y = 0.07f;
                switch (Random.Range(0, 3))
                {
                    case 0:
                        pos.z = -0.5f;
                        break;
                    case 1:
                        pos.z = -1f;
                        break;
                    case 2:
                        pos.z = -1.5f;
                        break;
                    default:
                        break;
                }
                NPCObject.transform.position = pos;
                // New NPCs are parented under the NPC object found by name and stored back into
                // their slot, so the loop sees the slot as filled from then on.
                NPCObject.transform.parent = GameObject.Find("NPC").transform;
                NPCObjectList[i] = NPCObject;
            }
        }

        switch (currentProgressState)
        {
            case EVENT_PROGRESS_STATE._WAIT:
                // The first 2 seconds pass before the x check begins.
                waitTime -= Time.deltaTime;
                if (waitTime <= 0)
                {
                    eventRunningTime = 0f;
                    currentProgressState = EVENT_PROGRESS_STATE._CONTROL;
                }
                break;
            case EVENT_PROGRESS_STATE._CONTROL:
                // Once the player passes this x, control moves to the scripted ending: a first
                // forced move and a 3 second wait.
                if (player.transform.position.x > 13.74765f)
                {
                    currentProgressState = EVENT_PROGRESS_STATE._END;
                    player.GetComponent<PlayerController>().ForceMove("add", 1.5f, 0f, 3f);
                    waitTime = 3f;
                }
                break;
            case EVENT_PROGRESS_STATE._END:
                // _END runs in three stages on waitTime: wait out the first move; then, once, a
                // second forced move with a y component, weapon cleared, upstair set and a 3.2 s
                // wait; finally Laugh and the stage clear.
                if (waitTime > 0)
                {
                    waitTime -= Time.deltaTime;
                }                
                else if (!upstair)
                {
                    waitTime = 3.2f;
                    player.GetComponent<PlayerController>().ForceMove("add", 0.68f, 0.1987477f, 3f);
                    player.GetComponent<PlayerController>().SetCurrentWeapon(null);
                    upstair = true;
                }
                else
                {
                    // A 100 s wait keeps _END idle after the clear; this branch would run again
                    // only after it expires.
                    waitTime = 100f;
                    player.GetComponent<PlayerController>().Laugh();
                    stage.GetComponent<StageManager>().OnClear();
                }

                break;
            default:
                break;
        }
    }

    public void OnEventClear()
    {

    }

    /// <summary>
    /// Stops the ending on the player's death or a quit, so it cannot go on to a clear.
    /// </summary>
    public void OnEventFail()
    {
        // Disabling the component stops Update, so both the state machine and the NPC refill halt.
        enabled = false;
    }
}
