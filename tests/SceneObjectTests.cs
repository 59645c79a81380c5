/*
 * Checks small scene scripts one at a time. Each test builds objects directly or through a
 * registered scene builder, steps frames with the host, and asserts on what the script leaves
 * behind: surviving or destroyed objects, played clips, global shader keywords, material vectors,
 * mesh data and gizmo lines.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Water;
using Xunit;

public class SceneObjectTests : GameTest
{
    /// <summary>
    /// Registered as a scene builder, this runs on every load, so each load of scene 1 or 2 makes a
    /// fresh music object that any surviving instance has to deal with.
    /// </summary>
    private static GameObject MenuMusic()
    {
        GameObject music = Make("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<SoundTransition>();
        return music;
    }

    [Fact]
    public void MenuMusicOutlivesMenuLoadsAndEndsInATrackScene()
    {
        GameObject second = null;
        Host.RegisterScene(1, SceneNames[1], () => MenuMusic());
        // second captures scene 2's own copy so the test can check that it was removed.
        Host.RegisterScene(2, SceneNames[2], () => second = MenuMusic());
        Host.RegisterScene(8, "CircleTrack");
        Host.Load(1);
        SoundTransition first = SoundTransition.soundTransition;
        Host.Load(2);
        // One frame after scene 2 loads, the instance from scene 1 is expected alive and scene 2's
        // copy destroyed; a destroyed Unity object converts to false.
        Host.Frame();
        Assert.True(first);
        Assert.False(second);
        Host.Load("CircleTrack");
        Host.Frame();
        Assert.False(first);
        // The track scene has ended the old music, so scene 1 has to create a new instance rather
        // than find the old one.
        Host.Load(1);
        Assert.True(SoundTransition.soundTransition);
        Assert.NotSame(first, SoundTransition.soundTransition);
    }

    [Fact]
    public void ButtonSoundsPlayOnTheParentsSource()
    {
        AudioSource source = null;
        ButtonSound button = null;
        Host.Build(() =>
        {
            source = Make("Menu").AddComponent<AudioSource>();
            button = Add<ButtonSound>("Button", source.transform);
            button.click = new AudioClip();
            button.hower = new AudioClip();
        });
        Host.Frame();
        button.HowerSound();
        button.ClickSound();
        // Both clips land on the parent's AudioSource in call order, hover first.
        Assert.Equal(new[] { button.hower, button.click }, source.OneShots);
    }

    [Fact]
    public void DisplacementKeywordsFollowTheEnabledFlag()
    {
        // GerstnerDisplace passes the same checks through the Displace cast. The keywords are
        // global, so on the second pass OFF is still on from the first, and adding the component
        // has to switch it back.
        foreach (System.Type type in new[] { typeof(Displace), typeof(GerstnerDisplace) })
        {
            Displace displace = (Displace)Make("Water").AddComponent(type);
            Assert.NotNull(displace.GetComponent<WaterBase>());
            Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));
            Assert.False(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));
            displace.enabled = false;
            Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));
            Assert.False(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));
        }
    }

    [Fact]
    public void WaveOffsetMovesWithTimeAndWraps()
    {
        Material material = new Material();
        material.SetVector("WaveSpeed", new Vector4(3f, 1f, 0f, 0f));
        material.SetFloat("_WaveScale", 0.5f);
        Host.Build(() =>
        {
            GameObject water = Make("Water");
            water.AddComponent<MeshRenderer>().sharedMaterial = material;
            water.AddComponent<WaterBasic>();
        });
        Host.Frames(1000);
        Vector4 offset = material.GetVector("_WaveOffset");
        // The speeds 3 and 1 differ, yet both components are expected at 0.5 after 1000 frames,
        // which only holds if the offset wraps into a bounded range.
        Assert.Equal(0.5f, offset.x, 3);
        Assert.Equal(0.5f, offset.y, 3);
    }

    [Fact]
    public void MeshContainerWritesItsCopyBack()
    {
        Mesh mesh = new Mesh { vertices = new[] { Vector3.zero }, normals = new[] { Vector3.up } };
        MeshContainer container = new MeshContainer(mesh);
        container.vertices[0] = Vector3.one;
        // The container edits its own copy, and the mesh keeps the old vertex until Update writes
        // the copy back, normals included.
        Assert.Equal(Vector3.zero, mesh.vertices[0]);
        container.Update();
        Assert.Equal(Vector3.one, mesh.vertices[0]);
        Assert.Equal(Vector3.up, mesh.normals[0]);
    }

    [Fact]
    public void CurveHolderIsLabelledByNameAndId()
    {
        CGHolder holder = ScriptableObject.CreateInstance<CGHolder>();
        holder.name = "Curves";
        Assert.Equal("Curves; id: " + holder.GetInstanceID(), holder.TOSTRING());
    }

    [Fact]
    public void DestroyTimerRemovesItsObjectAfterTwoSeconds()
    {
        GameObject timed = null;
        Host.Build(() => timed = Make("Smoke"));
        timed.AddComponent<DestroyTimer>();
        Host.Frames(99);
        // Frames 99 and 101 bracket the two-second point.
        Assert.True(timed);
        Host.Frames(2);
        Assert.False(timed);
    }

    [Fact]
    public void TrackPathListsWaypointsInOrderAndClosesACircle()
    {
        TrackPath path = null;
        Host.Build(() =>
        {
            path = Add<TrackPath>("Path");
            for (int i = 0; i < 4; i++)
            {
                // The waypoints zigzag: (0,0,0), (10,0,10), (20,0,0), (30,0,10).
                Make("Waypoint" + i, path.transform).transform.position = new Vector3(i * 10f, 0f, i % 2 * 10f);
            }
        });
        Assert.Equal(new[] { "Waypoint0", "Waypoint1", "Waypoint2", "Waypoint3" }, path.GetPath().Select(w => w.name));
        Call(path, "OnDrawGizmos");
        // An open path draws one line per neighbouring pair, 3 for 4 waypoints, and one sphere per
        // waypoint.
        Assert.Equal(3, Host.GizmoLines.Count);
        Assert.Equal(4, Host.GizmoSpheres.Count);
        path.isCircle = true;
        Host.GizmoLines.Clear();
        Call(path, "OnDrawGizmos");
        // With isCircle, the last line closes the loop from Waypoint3 at (30,0,10) back to
        // Waypoint0 at the origin.
        Assert.Equal((new Vector3(30f, 0f, 10f), Vector3.zero), Host.GizmoLines.Last());
    }
}
