using ExiledToolkit.Game;
using GameCore.HotUpdate.Battle.Show;
using UnityEngine;

namespace TrapHub.Adapters;

/// <summary>
/// Game-side key handling: notes when the game's text input is active, so the
/// hub's hotkeys can wait while the player types.
/// </summary>
internal static class GameKeys
{
    public static void Apply(PatchKit hooks)
    {
        hooks.Patch(typeof(GameKeys),
            typeof(HotKeyManager), nameof(HotKeyManager.Update), null, null, nameof(NoteGameTyping), null,
            "Trap Hub's keys wait while you type in the game's text boxes",
            "typing Trap Hub's keys in the game's item search may also open the window or check traps");
    }

    public static bool IsShiftHeld() =>
        Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

    /// <summary>
    /// Holds the value from the last HotKeyManager.Update; false until that first runs.
    /// </summary>
    public static bool IsGameTyping { get; private set; }

    /// <summary>
    /// A null instance counts as not typing.
    /// </summary>
    private static void NoteGameTyping(HotKeyManager __instance) =>
        IsGameTyping = __instance is not null && __instance._isTextInputActive;
}
