using System.Collections.Generic;

namespace TrapHub.Core;

/// <summary>One preset being added: the record plus the types it should be the default for.</summary>
/// <remarks>The type ticks are not a property of <see cref="BaitPreset"/>, so the add form sends a
/// JSON preset extended with <c>types</c>.</remarks>
public sealed record PresetEdit(BaitPreset Preset, IReadOnlyList<int> DefaultFor);
