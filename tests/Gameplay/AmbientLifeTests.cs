using System;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Host;
using FishOrDie.Tests.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace FishOrDie.Tests.Gameplay
{
    /// <summary>The ambient life of an offline world entered the way the start enters it.</summary>
    [Collection("Engine")]
    public class AmbientLifeTests : IDisposable
    {
        public AmbientLifeTests()
        {
            Program.Setup();
            LaunchArgs.Parse();
            if (GameSession.I != null) Object.DestroyImmediate(GameSession.I.gameObject);
        }

        public void Dispose()
        {
            LaunchArgs.AutoWorld = false;
            GameSession.I?.LeaveWorld();
            StartTests.Frames(() => SceneManager.GetActiveScene().name == GameSession.MenuScene);
        }

        [Fact]
        public void Clouds_drift_with_the_wind_gulls_circle_and_flap_and_the_baitfish_jumps()
        {
            LaunchArgs.Mode = ServerMode.Offline;
            LaunchArgs.AutoWorld = true;
            SceneManager.LoadScene(GameSession.MenuScene);
            StartTests.Frames(() => PlayerAvatar.Local != null);

            var life = Object.FindAnyObjectByType<AmbientLife>();
            Assert.True(life.enabled);
            var parts = life.GetComponentsInChildren<Transform>(true);
            var clouds = parts.Where(t => t.name == "Cloud").ToArray();
            Assert.Equal(AmbientLife.CloudCount, clouds.Length);
            Assert.Equal(AmbientLife.GullCount, parts.Count(t => t.name == "Gull"));
            Transform gull = parts.First(t => t.name == "Gull"), wing = gull.Find("WingR");
            GameObject fish = parts.First(t => t.name == "Baitfish").gameObject;

            EngineHost.Frame(0.05f);
            var from = clouds.Select(c => c.position).ToArray();
            Vector3 gullAt = gull.position;
            Quaternion flap = wing.localRotation;
            bool jumped = false;
            for (int i = 0; i < 100; i++) { EngineHost.Frame(0.05f); jumped |= fish.activeSelf; }

            // 5 s of a wind of (2.6, 0, 1.2); a cloud that wrapped round the camera meanwhile is let off.
            Assert.True(clouds.Where((c, i) => Vector3.Distance(c.position - from[i], new Vector3(13f, 0f, 6f)) < 0.1f).Count() >= 12);
            Assert.True(Vector3.Distance(gull.position, gullAt) > 5f);
            Assert.True(wing.localRotation != flap);
            Assert.True(jumped);
        }
    }
}
