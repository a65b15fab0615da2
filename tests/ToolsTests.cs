/*
 * Tests drive small scene components through a simulated host and check only their visible
 * effects: level files written by the map helper, transform angles, mesh data handed to a
 * collider, and the music pause flag. Each test starts with Support.NewProcess so that logged
 * messages and scene objects from earlier tests don't leak in.
 */
using System;
using System.IO;
using Daldatix;
using PelviNia.AndroidNativeAudio;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        [Fact]
        public void MapHelperNumbersTheListedOldLevelsFrom13()
        {
            var dir = Directory.CreateDirectory(Support.NewProcess()).FullName;
            // The working directory is shared by the whole process, so it is saved here and
            // restored in the finally block. Otherwise later tests would resolve relative paths
            // inside this temporary folder.
            var cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = dir;
                Directory.CreateDirectory("OldLevels");
                foreach (var name in new[] { "a", "b", "c" })
                    File.WriteAllText("OldLevels/" + name + ".txt", name.ToUpper());
                // Easy lists b then a, Medium lists c, and Hard lists a again. The test expects
                // these to become Levels/13 to 16 in that order, so the repeated a is still copied
                // as level 16.
                File.WriteAllText("Easy.txt", "b a");
                File.WriteAllText("Medium.txt", "c");
                File.WriteAllText("Hard.txt", "a");

                new GameObject("MapHelper").AddComponent<MapHelper>();

                Assert.Equal(new[] { "B", "A", "C", "A" }, Array.ConvertAll(new[] { 13, 14, 15, 16 }, n => File.ReadAllText("Levels/" + n + ".txt")));
                Assert.False(File.Exists("Levels/17.txt"));
                // The repeated a.txt is expected to produce exactly one logged error, and nothing
                // else is logged.
                Assert.Equal(new[] { "Error: a.txt" }, Debug.logged.ToArray());
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void RotationTurnsEverySixtiethUntilStopped()
        {
            Support.NewProcess();
            var r = new GameObject("Spinner").AddComponent<rotation>();
            r.zRotation = 1;
            Func<float> z = () => r.transform.localEulerAngles.z;

            Host.RunSeconds(1);
            var turned = z();
            // With zRotation 1, one second should add about 60 degrees. The range allows for a
            // step more or less.
            Assert.InRange(turned, 58.5f, 60.5f);
            r.clickOff();
            Host.RunFrames(10);
            Assert.Equal(turned, z(), 3);
            r.clickOn();
            Host.RunFrames(10);
            Assert.InRange(z() - turned, 8.5f, 10.5f);
            turned = z();
            // Turning the component off and on after clickOn is expected to leave it stopped, not
            // to resume turning.
            r.enabled = false;
            r.enabled = true;
            Host.RunFrames(10);
            Assert.Equal(turned, z(), 3);
        }

        [Fact]
        public void RandomParticleRotationTurnsTickedAxesOnEachEnable()
        {
            Support.NewProcess();
            var go = new GameObject("Particles");
            go.SetActive(false);
            go.AddComponent<randomParticleRotation>().z = true;

            go.SetActive(true);
            var first = go.transform.localEulerAngles;
            go.SetActive(false);
            go.SetActive(true);
            var second = go.transform.localEulerAngles;

            // Only z is ticked, so x and y must stay at zero on both enables.
            Assert.Equal(0, first.x + first.y + second.x + second.y, 3);
            Assert.NotEqual(0, first.z, 3);
            Assert.NotEqual(first.z, second.z, 3);
        }

        [Fact]
        public void ReverseNormalsTurnsTheMeshInsideOutForItsCollider()
        {
            Support.NewProcess();
            var go = new GameObject("Dome", typeof(ReverseNormals));
            var mesh = new Mesh { vertices = new Vector3[4], normals = new[] { Vector3.up, Vector3.right, Vector3.forward, Vector3.up }, subMeshCount = 2 };
            mesh.SetTriangles(new[] { 0, 1, 2, 2, 3, 0 }, 0);
            mesh.SetTriangles(new[] { 1, 2, 3 }, 1);
            go.GetComponent<MeshFilter>().sharedMesh = mesh;

            Host.RunFrames(1);

            var turned = go.GetComponent<MeshCollider>().sharedMesh;
            Assert.Same(go.GetComponent<MeshFilter>().mesh, turned);
            Assert.Equal(new[] { -Vector3.up, -Vector3.right, -Vector3.forward, -Vector3.up }, turned.normals);
            // Each triangle's first two indices are swapped: 0,1,2 becomes 1,0,2 and 2,3,0 becomes
            // 3,2,0.
            Assert.Equal(new[] { 1, 0, 2, 3, 2, 0 }, turned.GetTriangles(0));
            Assert.Equal(new[] { 2, 1, 3 }, turned.GetTriangles(1));
        }

        [Fact]
        public void BackgroundPauseReachesANAMusic()
        {
            Support.NewProcess();
            new GameObject("Music").AddComponent<ANAMusicBackgroundPause>();

            Host.Pause(true);
            Assert.True(ANAMusic.paused);
            Host.Pause(false);
            Assert.False(ANAMusic.paused);
        }
    }
}
