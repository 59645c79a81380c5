using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
    [Fact]
    public void RaceSetUpSpawnsComputerCarsThenThePlayersCar()
    {
        TrackScene scene = TrackScene.Start(GameMode.RACE);
        Host.Frame();
        Assert.Equal(4, scene.AICars.childCount);
        Transform player = scene.Player;
        Assert.Equal("Player", player.tag);
        Assert.Equal("Player", player.GetComponentInChildren<Collider>().tag);
        Assert.Equal(TypeOfDriver.PLAYER, player.GetComponent<CarManager>().typeOfDriver);
        Assert.Equal(scene.StartPositions.GetChild(4).position, player.position);
        Assert.Equal("MinimapPlayerMat", player.Find("MinimapDot").GetComponent<MeshRenderer>().material.name);
        foreach (Transform ai in Enumerable.Range(0, 4).Select(scene.AICars.GetChild))
        {
            Assert.Equal(TypeOfDriver.AI, ai.GetComponent<CarManager>().typeOfDriver);
            Assert.Equal("MinimapAIMat", ai.Find("MinimapDot").GetComponent<MeshRenderer>().material.name);
        }
        LineRenderer line = scene.Path.GetComponent<LineRenderer>();
        Assert.Equal(scene.Path.childCount + 1, line.positionCount);
        Assert.Equal(line.GetPosition(0), line.GetPosition(scene.Path.childCount));
        Host.Frames(10);
        Assert.True(Vector3.Distance(scene.Chase.transform.position, player.Find("CameraFollow").position) < 0.1f);
    }
}
