using Enums;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player's metal, the game field borders, the win and lose conditions and the level
/// timers.
/// </summary>
public class CommonLibrary : MonoBehaviour
{
    /// <summary>
    /// Stored as float so fractional income per physics step adds up; Metal truncates it. At speed
    /// 2 and a 0.02 s step, each step adds 0.04, so one whole unit takes 25 steps.
    /// </summary>
    private float metal;
    private Text metalText;
    private int currentRecord;
    public bool LevelLost { get; private set; }

    /// <summary>
    /// How much metal do players have
    /// </summary>
    public int Metal
    {
        get { return (int)metal; }
        private set {; }
    }

    public int MetalOnStart;
    /// <summary>
    /// Metal per second which goes to the player's bank
    /// </summary>
    public float MetalGettingSpeed;
    //Borders of the game field:
    /// <summary>
    /// Position of this object defines right border of the game field
    /// </summary>
    public GameObject BorderOfBase;
    /// <summary>
    /// Position of this object defines left border of the game field
    /// </summary>
    public GameObject AttackersBorder;
    /// <summary>
    /// Position of this object defines bottom border of the game field
    /// </summary>
    public GameObject LowBorder;
    /// <summary>
    /// Position of this object defines top border of the game field
    /// </summary>
    public GameObject TopBorder;

    public float SurvivalTimeLeft;
    public float QuicksandSpeed;

    public WinConditions WinCondition;
    public LoseConditions LoseCondition;

    public void SetNewWinCondition(WinConditions value)
    {
        // The presenter gets the new win condition together with the current lose condition before
        // the field is assigned.
        GameController.UIController.UpdateConditionsPresenter(value, LoseCondition);
        WinCondition = value;
    }

    public void SetNewLoseCondition(LoseConditions value)
    {
        GameController.UIController.UpdateConditionsPresenter(WinCondition, value);
        LoseCondition = value;
    }

    /// <summary>
    /// Creates new object on scene as child of parent and in position of parent
    /// </summary>
    /// <param name="parent">Parent of new object</param>
    /// <param name="prefab">New object</param>
    /// <returns>Instantiated object</returns>
    public GameObject InstantiateChild(GameObject parent, GameObject prefab)
    {
        GameObject child = (GameObject)Instantiate(prefab, parent.transform.position, parent.transform.rotation);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// Player earned new metal
    /// </summary>
    /// <param name="newMetal">How much metal was earned</param>
    /// <param name="increaseScore"></param>
    public void AddNewMetal(float newMetal, bool increaseScore)
    {
        metal += newMetal;
    }

    /// <summary>
    /// Player spent some metal
    /// </summary>
    /// <param name="metalToSpent">How much metal was spent</param>
    public void SpentMetal(float metalToSpent)
    {
        metal -= metalToSpent;
    }

    /// <summary>
    /// Get nearest to mainObject unit from an array of units
    /// </summary>
    /// <param name="mainObject">Main unit for getting of a distance</param>
    /// <param name="checkingObjects">An array of units for checking</param>
    /// <returns>Nearest unit</returns>
    public GameObject GetNearestObject(GameObject mainObject, IEnumerable<GameObject> checkingObjects)
    {
        // An empty sequence returns null; distance is measured on all three axes.
        return (!checkingObjects.Any()) ? null : checkingObjects.OrderBy(b => Vector3.Distance(mainObject.transform.position, b.transform.position)).FirstOrDefault();
    }

    /// <summary>
    /// Is the unit in the game field borders
    /// </summary>
    /// <param name="checkingObject">Checking unit</param>
    /// <returns>True - inside, false - outside of the game filed</returns>
    public bool IsObjectOnField(GameObject checkingObject)
    {
        // X must lie strictly between AttackersBorder and BorderOfBase, and Z above LowBorder. The
        // top limit drops as the object rises: at y = 100 it is TopBorder.z, at y = 0 it is
        // TopBorder.z + 45.
        return (checkingObject.transform.position.x < BorderOfBase.transform.position.x && checkingObject.transform.position.x > AttackersBorder.transform.position.x
             && checkingObject.transform.position.z > LowBorder.transform.position.z && checkingObject.transform.position.z < TopBorder.transform.position.z - (checkingObject.transform.position.y * 0.45f - 45));
    }

    public void WinLevel()
    {
        GameController.UIController.EndLevelPanel.SetActive(true);
    }

    public void LoseLevel()
    {
        // LevelLost is the only thing here that tells a loss from a win; both show the same panel.
        LevelLost = true;
        GameController.UIController.EndLevelPanel.SetActive(true);
    }

    private void Start()
    {
        // Objects with these tags are hidden when the level starts.
        GameObject[] helpArrow = GameObject.FindGameObjectsWithTag("Invisible");
        GameObject[] defendersDestPoint = GameObject.FindGameObjectsWithTag("DefendersDestPoint");
        foreach (GameObject item in helpArrow)
        {
            item.SetActive(false);
        }

        foreach (GameObject item in defendersDestPoint)
        {
            item.SetActive(false);
        }
        // Starting metal is granted in Start, after every Awake has run.
        AddNewMetal(MetalOnStart, false);
    }

    private void Awake()
    {
        // Game speed is reset to normal on every level load.
        Time.timeScale = 1.0f;
        GameController.SaveGameProgress(Application.loadedLevel);
        // Metal objects already placed in the scene are registered as corpses, the same way Die
        // registers new wrecks.
        foreach (var item in FindObjectsOfType<Metal>())
        {
            GameController.AllUnits.Corpses.Add(item.gameObject);
        }

        if (WinCondition == WinConditions.Endless)
        {
            StartCoroutine(ScoreAutoSave());
        }

        // The last level in the build runs at difficulty 1 without saving it.
        if (Application.loadedLevel == Application.levelCount - 1)
        {
            GameController.SetDifficultyWithoutSaving(1);
        }
    }

    /// <summary>
    /// Every 30 s the level time is saved only if it beats the record; with a record of 95, the
    /// check at 120 s saves 120.
    /// </summary>
    private IEnumerator ScoreAutoSave()
    {
        currentRecord = GameController.GetScores();
        while (true)
        {
            yield return new WaitForSeconds(30f);
            if (Time.timeSinceLevelLoad > currentRecord)
            {
                GameController.SaveScores((int)Time.timeSinceLevelLoad);
                currentRecord = (int)Time.timeSinceLevelLoad;
            }
        }
    }

    private void FixedUpdate()
    {
        AddNewMetal(MetalGettingSpeed * Time.fixedDeltaTime, false);
        if (WinCondition == WinConditions.Survive && SurvivalTimeLeft > 0)
        {
            SurvivalTimeLeft -= Time.fixedDeltaTime;
            // Clamped so the timer never shows a negative time.
            if (SurvivalTimeLeft < 0)
            {
                SurvivalTimeLeft = 0;
            }
            GameController.UIController.SurvivalTimer.text = GameController.UIController.FormatTime((int)SurvivalTimeLeft);
        }

        if (WinCondition == WinConditions.Endless)
        {
            GameController.UIController.SurvivalTimer.text = GameController.UIController.FormatTime((int)Time.timeSinceLevelLoad);
        }

        // Once the timer reaches zero, WinLevel is called again on every physics step.
        if (WinCondition == WinConditions.Survive && SurvivalTimeLeft <= 0)
        {
            WinLevel();
        }
    }
}
