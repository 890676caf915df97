using ExiledToolkit.Game;
using GameCore.HotUpdate;
using TrapHub.Core;
using UnityEngine;

namespace TrapHub.Adapters;

/// <summary>The game's sound start, patched so each trap group's catch sound plays as its mode
/// says: Normal plays, Once plays for 3 seconds and then stops, Muted never plays. Other sounds
/// are left alone.</summary>
internal static class SoundGate
{
    private const float OnceSeconds = 3f;

    private static IReadOnlyDictionary<SoundGroup, SoundMode> _modes = new Dictionary<SoundGroup, SoundMode>();

    /// <summary>The Once sounds still playing, with the time each stops.</summary>
    private static readonly List<(SoundInstance Sound, float StopAt)> Playing = [];

    public static void Apply(PatchKit patches) =>
        patches.Patch(typeof(SoundGate), typeof(AudioManager), nameof(AudioManager.PlaySound), null, nameof(BeforePlay), nameof(AfterPlay), null,
            "catch sounds play as Trap Hub's Settings tab says",
            "catch sounds play as usual whatever the Settings tab says");

    public static void Use(IReadOnlyDictionary<SoundGroup, SoundMode> modes) => _modes = modes;

    /// <summary>Stops each Once sound whose time is up; the ticker calls it every frame.</summary>
    public static void Tick(float now)
    {
        for (var index = Playing.Count - 1; index >= 0; index--)
            if (now >= Playing[index].StopAt)
            {
                Playing[index].Sound.Stop();
                Playing.RemoveAt(index);
            }
    }

    private static bool BeforePlay(string path) => Sounds.ModeOf(path, _modes) != SoundMode.Muted;

    private static void AfterPlay(string path, SoundInstance? __result)
    {
        if (__result != null && Sounds.ModeOf(path, _modes) == SoundMode.Once)
            Playing.Add((__result, Time.time + OnceSeconds));
    }
}
