using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Jobs 31-33: the training ground, the first mission's tutorial and the duels (host/TutorialScenes.cs).</summary>
public class TutorialDuelTests
{
    static readonly string[] None = new string[0];

    static string Message()
    {
        return string.Join(" ", EngineHost.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<TutorialMessage>())
            .Where(m => m != null && m.Active).Select(m => m.Message.text));
    }

    static void Tap(string message)
    {
        Assert.Contains(message, Message());
        EngineHost.Objects.Select(o => o.GetComponent<TutorialMessage>()).First(m => m != null && m.Active && m.Message.text == message).Hide();
        EngineHost.RunSeconds(1);
    }

    static void Shoot()
    {
        Program.Press("WeaponController.ShotSpecial", None);
        EngineHost.RunSeconds(3);
    }

    static void DriveTo(Vector3 position)
    {
        WorldController.PlayerMachine.transform.position = position;
        EngineHost.RunSeconds(1);
    }

    [Fact]
    public void TheTrainingGroundTakesANewPlayerThroughItsStepsToSolbetia()
    {
        TestGame.Boot();
        Program.Press("FirstLevelLoad.Play", None);
        TestGame.WaitForScene("TutorPolygon");
        Tap("PilygonTutorial_message0");
        Assert.Contains("PilygonTutorial_message1", Message());

        var camera = TestGame.Find<TankCameraControll>();
        var drag = new PointerEventData(null);
        camera.OnBeginDrag(drag);
        for (int i = 0; i < 16; i++)
        {
            drag.delta = new Vector2(i < 8 ? 40 : -40, 0);
            camera.OnDrag(drag);
            EngineHost.Step();
        }
        camera.OnEndDrag(drag);
        System.Console.WriteLine("CAM " + camera.CameraRotate.localEulerAngles + " " + Message());
        EngineHost.RunSeconds(3);
        Assert.Contains("PilygonTutorial_message3", Message());
        Shoot();
        Assert.Contains("PilygonTutorial_message4", Message());
        Shoot();
        Shoot();
        Tap("PilygonTutorial_message5");
        Assert.Contains("PilygonTutorial_message6", Message());
        DriveTo(new Vector3(0, 0, 78));
        Assert.Contains("PilygonTutorial_message7", Message());
        DriveTo(new Vector3(0, 0, 118));
        Assert.Contains("PilygonTutorial_message8", Message());
        Shoot();
        EngineHost.RunSeconds(1);
        Tap("PilygonTutorial_message9");

        TestGame.WaitForScene("Solbetia");
        Assert.Equal(1, PlayerPrefs.GetInt("PolygonTutorial"));
        Assert.Equal(2, PlayerPrefs.GetInt("SolbetiaTutorial"));
        Assert.Equal(0, StaticData.CurrentMission);
    }
}
