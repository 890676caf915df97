namespace TrapHub.Core;

/// <summary>
/// Every preset plus the allow rules and the default assignments. Immutable: each edit
/// returns a new book.
/// </summary>
public sealed record PresetBook(
    IReadOnlyList<BaitPreset> Presets,
    IReadOnlySet<int> Allowed,
    IReadOnlyDictionary<int, string> TypeDefaults,
    IReadOnlyDictionary<string, IReadOnlyDictionary<long, string>> Overrides)
{
    /// <summary>
    /// Every known trap type defaults to this id in First, and NewId can hand out the same p-number
    /// pattern.
    /// </summary>
    public const string FirstPresetId = "p1";

    /// <summary>A book with one empty preset that is the default for every known trap type.</summary>
    public static PresetBook First(string firstPresetName) => new(
        Presets: new[]
        {
            new BaitPreset(FirstPresetId, firstPresetName, Array.Empty<BaitStep>(),
                LastResort: true, Source: BaitSource.BagThenHome, SpoilFirst: true,
                Auto: AutoRebait.Off),
        },
        Allowed: new HashSet<int>(),
        TypeDefaults: KnownTrapTypes.ToDictionary(type => type, _ => FirstPresetId),
        Overrides: new Dictionary<string, IReadOnlyDictionary<long, string>>());

    /// <summary>
    /// A null id finds nothing. If two presets share an id, the first in the list wins.
    /// </summary>
    public BaitPreset? Find(string? presetId) =>
        presetId is null ? null : Presets.FirstOrDefault(preset => preset.Id == presetId);

    /// <summary>One trap's preset under one save's assignments: its own override first, then its type's default.</summary>
    public BaitPreset? PresetFor(string? saveKey, Trap trap) =>
        Find(OverrideFor(saveKey, trap.Id))
        ?? Find(TypeDefaults.TryGetValue(trap.TypeId, out var presetId) ? presetId : null);

    /// <summary>The per-trap assignment under one save, or null when the type's is used.</summary>
    public string? OverrideFor(string? saveKey, long trapId) =>
        saveKey is not null
        && Overrides.TryGetValue(saveKey, out var assignments)
        && assignments.TryGetValue(trapId, out var presetId)
            ? presetId
            : null;

    /// <summary>The trap types the preset is the default for.</summary>
    public IEnumerable<int> TypesDefaultingTo(string presetId) =>
        TypeDefaults.Where(pair => pair.Value == presetId).Select(pair => pair.Key).OrderBy(type => type);

    /// <summary>
    /// Appends a new preset or replaces one already in the list, and makes it the default for
    /// the given trap types — each of those stops being the default of whatever else had it.
    /// </summary>
    public PresetBook Save(BaitPreset preset, IEnumerable<int> defaultFor)
    {
        // A null or empty id gets a fresh one. Any other id not yet in the list is appended under
        // that id.
        var saved = string.IsNullOrEmpty(preset.Id) ? preset with { Id = NewId() } : preset;
        var presets = Presets.ToList();
        var existing = presets.FindIndex(existing => existing.Id == saved.Id);
        if (existing >= 0) presets[existing] = saved; else presets.Add(saved);

        // Duplicate types in defaultFor collapse here.
        var types = defaultFor.ToHashSet();
        // Types that defaulted to this preset but are not in defaultFor are left with no default
        // at all, so their traps resolve to null. For example, {1:p1, 2:p2} saved as p2 for {1}
        // gives {1:p2}.
        var defaults = TypeDefaults
            .Where(pair => pair.Value != saved.Id && !types.Contains(pair.Key))
            .ToDictionary(pair => pair.Key, pair => pair.Value);
        foreach (var type in types) defaults[type] = saved.Id;
        return this with { Presets = presets, TypeDefaults = defaults };
    }

    /// <summary>
    /// Removes a preset, every type that defaulted to it, and every trap in every save that
    /// was assigned it — a trap assigned a deleted preset falls back to its type's.
    /// </summary>
    public PresetBook Delete(string presetId) => this with
    {
        Presets = Presets.Where(preset => preset.Id != presetId).ToList(),
        TypeDefaults = TypeDefaults
            .Where(pair => pair.Value != presetId)
            .ToDictionary(pair => pair.Key, pair => pair.Value),
        Overrides = Overrides.ToDictionary(
            save => save.Key,
            save => (IReadOnlyDictionary<long, string>)save.Value
                .Where(pair => pair.Value != presetId)
                .ToDictionary(pair => pair.Key, pair => pair.Value)),
    };

    /// <summary>
    /// Assigns a preset to specific traps of one save, overriding the trap type's default for
    /// each of them. An empty preset id clears back to the type's.
    /// </summary>
    public PresetBook Assign(string saveKey, IEnumerable<long> trapIds, string presetId)
    {
        // The outer dictionary is copied so the current book's Overrides stay unchanged.
        var assignments = Overrides.ToDictionary(save => save.Key, save => save.Value);
        var traps = assignments.TryGetValue(saveKey, out var existing)
            ? existing.ToDictionary(pair => pair.Key, pair => pair.Value)
            : new Dictionary<long, string>();
        foreach (var trapId in trapIds)
        {
            // presetId must not be null. Clearing a trap that has no override does nothing.
            if (presetId.Length == 0) traps.Remove(trapId); else traps[trapId] = presetId;
        }
        // The save keeps its entry even when clearing leaves it empty.
        assignments[saveKey] = traps;
        return this with { Overrides = assignments };
    }

    /// <summary>Adds or removes item ids from the allow set.</summary>
    public PresetBook Allow(IEnumerable<int> itemIds, bool isAllowed)
    {
        // Copied so this book's set is untouched. Adding an id already present or removing one
        // that is absent does nothing.
        var allowed = Allowed.ToHashSet();
        foreach (var itemId in itemIds)
        {
            if (isAllowed) allowed.Add(itemId);
            else allowed.Remove(itemId);
        }
        return this with { Allowed = allowed };
    }

    /// <summary>A fresh id — counting from the number of presets could collide with a deleted one.</summary>
    private string NewId()
    {
        var taken = Presets.Select(preset => preset.Id).ToHashSet();
        // With p1 and p3 left (Count 2), p3 is taken, so the result is p4. The loop ends because
        // the taken set is finite.
        for (var number = Presets.Count + 1; ; number++)
        {
            var candidate = "p" + number;
            if (!taken.Contains(candidate)) return candidate;
        }
    }

    private static readonly int[] KnownTrapTypes = { 1, 2, 3, 4, 5 };
}
