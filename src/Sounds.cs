using ExiledToolkit.Kit;

namespace TrapHub.Core;

/// <summary>
/// Which trap sound group is played normally, played once, or muted, and how the groups and
/// modes map to their keys, labels and sound event paths.
/// </summary>
public static class Sounds
{
   /// <summary>
   /// Case and surrounding spaces are ignored. Null, blank or unknown text means Normal.
   /// </summary>
   public static SoundMode ParseMode(string? text) => text?.Trim().ToLowerInvariant() switch
   {
      "once" => SoundMode.Once,
      "muted" => SoundMode.Muted,
      _ => SoundMode.Normal,
   };

   /// <summary>
   /// Spelled as in ModeNames, so ParseMode reads each name back to its mode.
   /// </summary>
   public static string ModeName(SoundMode mode) => mode switch
   {
      SoundMode.Normal => "Normal",
      SoundMode.Once => "Once",
      SoundMode.Muted => "Muted",
      _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, "unknown sound mode"),
   };

   public static readonly IReadOnlyList<string> ModeNames = new[] { "Normal", "Once", "Muted" };

   public static bool TryParseGroup(string? text, out SoundGroup group)
   {
      // Unlike ParseMode, this match is exact: no trimming or case folding. Unknown text relies on
      // -1 not being a SoundGroup member so that IsDefined rejects it.
      group = text switch
      {
         "cage" => SoundGroup.LiveCaptureCage,
         "net" => SoundGroup.SimpleBirdNet,
         "other" => SoundGroup.OtherTraps,
         _ => (SoundGroup)(-1),
      };
      return Enum.IsDefined(group);
   }

   /// <summary>
   /// These are the keys TryParseGroup accepts, so a key parses back to its group.
   /// </summary>
   public static string GroupKey(SoundGroup group) => group switch
   {
      SoundGroup.LiveCaptureCage => "cage",
      SoundGroup.SimpleBirdNet => "net",
      SoundGroup.OtherTraps => "other",
      _ => throw new ArgumentOutOfRangeException(nameof(group), group, "unknown sound group"),
   };

   public static Phrase GroupName(SoundGroup group) => group switch
   {
      SoundGroup.LiveCaptureCage => Texts.SoundCage,
      SoundGroup.SimpleBirdNet => Texts.SoundNet,
      SoundGroup.OtherTraps => Texts.SoundOther,
      _ => throw new ArgumentOutOfRangeException(nameof(group), group, "unknown sound group"),
   };

   public static Phrase ModeLabel(SoundMode mode) => mode switch
   {
      SoundMode.Normal => Texts.ModeNormal,
      SoundMode.Once => Texts.ModeOnce,
      SoundMode.Muted => Texts.ModeMuted,
      _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, "unknown sound mode"),
   };

   /// <summary>The mode of the group an event path belongs to; paths of no trap group play normally.</summary>
   public static SoundMode ModeOf(string path, IReadOnlyDictionary<SoundGroup, SoundMode> modes) =>
      GroupOf(path) is { } group && modes.TryGetValue(group, out var mode) ? mode : SoundMode.Normal;

   /// <summary>
   /// Exact, case-sensitive match. Both paths below share OtherTraps.
   /// </summary>
   public static SoundGroup? GroupOf(string path) => path switch
   {
      "event:/UI/xianjing_bushoulong" => SoundGroup.LiveCaptureCage,
      "event:/UI/xianjing_buniaolong" => SoundGroup.SimpleBirdNet,
      "event:/UI/xianjing_bushujia02" or "event:/UI/xianjing_Metalbushujia" => SoundGroup.OtherTraps,
      _ => null,
   };
}

/// <summary>The trap groups the game gives a catch sound of their own.</summary>
public enum SoundGroup { LiveCaptureCage, SimpleBirdNet, OtherTraps }

/// <summary>How a group's catch sound plays.</summary>
public enum SoundMode { Normal, Once, Muted }
