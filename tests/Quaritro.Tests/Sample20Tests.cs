// Sample 20 against the server stand-in's sound files: BGM play, crossfade and stop, SE, and the volume controls.
using System;
using System.Linq;
using RALDATOR.Sound;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quaritro.Tests
{
    /// <summary>
    /// IClassFixture gives every test in this class one shared GameServerFixture instance.
    /// </summary>
    [Collection("Game")]
    public class Sample20Tests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public Sample20Tests(GameServerFixture server)
        {
            _server = server;
        }

        static string[] Playing()
        {
            // Sources with no clip are left out, and a source counts only while it is playing.
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != null).Select(s => s.clip.name).ToArray();
        }

        [Fact]
        public void Sample20_PlaysCrossfadesAndStopsBgmPlaysSeAndSetsTheVolume()
        {
            // The previous endpoint is kept so the finally block can put it back. A null value
            // there removes the variable again.
            var before = Environment.GetEnvironmentVariable("API_ENDPOINT");
            Environment.SetEnvironmentVariable("API_ENDPOINT", _server.Endpoint);
            try
            {
                Game.Goto(SceneType.Sample20_SoundPlayer);
                var sample = Game.Find<CyviRen.Sample20.Sample20Controller>();
                // Buttons are taken from the controller's private fields rather than looked up by
                // name.
                Button Button(string field) { return Game.GetField<Button>(sample, field); }

                Game.Click(Button("_bgm01Button").gameObject);
                Game.Wait(0.5f);
                Assert.Contains("bgm01", Playing());

                Game.GetField<Toggle>(sample, "_crossFadeToggle").isOn = true;
                Game.Click(Button("_bgm02Button").gameObject);
                Game.Wait(0.3f);
                // With crossfade on, both tracks play together 0.3 s after the switch.
                Assert.Contains("bgm01", Playing());
                Assert.Contains("bgm02", Playing());
                Game.Wait(1.5f);
                // By 1.8 s the old track has stopped.
                Assert.DoesNotContain("bgm01", Playing());

                Game.Click(Button("_bgmStopButton").gameObject);
                Game.Wait(1.5f);
                // 1.5 s after Stop, nothing from bgm02 is still playing.
                Assert.DoesNotContain("bgm02", Playing());

                Game.Click(Button("_se01Button").gameObject);
                Game.Wait(0.1f);
                Assert.Contains("se_01", Playing());

                var volume = Game.Find<CyviRen.Sample20.VolumeController>();
                // The slider value is set directly, and the volume is asserted to follow it.
                Game.GetField<Slider>(volume, "_volumeSlider").value = 0.25f;
                Game.Tap("muteToggle");
                // Muting leaves the stored volume at 0.25, because mute is kept apart from volume.
                Assert.Equal(0.25f, SoundManager.GetVolume(SoundGroupType.BGM), 3);
                Assert.True(SoundManager.GetMute(SoundGroupType.BGM));
                Game.Tap("muteToggle");
                Assert.False(SoundManager.GetMute(SoundGroupType.BGM));
                // The scene is left while the endpoint still points at the fixture.
                Game.Back();
            }
            finally
            {
                Environment.SetEnvironmentVariable("API_ENDPOINT", before);
            }
        }
    }
}
