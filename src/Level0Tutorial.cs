/*
 * The first mission's tutorial. Step 0 starts with the level; GameController.GameWon sets step 1,
 * which marks it done and, when the hub tutorial waits at its mission step (saved value 2), moves
 * the hub tutorial on to its chest step (saved value 3).
 */
using UnityEngine;

public class Level0Tutorial : TutorialController
{
    public static Level0Tutorial instantiate;

    public static bool isActive { get; private set; }

    public override void Init()
    {
        base.Init();

        isActive = Active;

        if (!Active)
        {
            return;
        }

        instantiate = this;
    }

    public override void Action()
    {
        SendAnalitic();

        switch (_step)
        {
            case 1:
                PlayerPrefs.SetInt(TutorialName, 1);
                if (PlayerPrefs.GetInt("SolbetiaTutorial", 0) == 2)
                {
                    PlayerPrefs.SetInt("SolbetiaTutorial", 3);
                }

                isActive = false;

                Active = false;
                break;
        }
    }

    private void OnDestroy()
    {
        instantiate = null;
        isActive = false;
    }
}
