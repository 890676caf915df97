/*
 * Checks the preset book: that its JSON form round-trips, how reading clamps or drops bad entries
 * and rejects what isn't a book, and how save, delete, assign and allow each return a changed
 * copy.
 */
using TrapHub.Core;
using static TrapHub.Tests.World;

namespace TrapHub.Tests;

public class PresetTests
{
    [Fact]
    public void PresetJson_reads_back_what_it_writes()
    {
        var book = Book(Preset("p1", AutoRebait.Nearby, BaitSource.Bag, true, false, new BaitStep(201, 3)), Preset("p2", AutoRebait.Always))
            .Assign("Slot 1", [1001L], "p2");
        var read = PresetJson.ReadBook(PresetJson.WriteBook(book))!;

        // Steps are compared by sequence, since a collection inside a record compares by
        // reference. The rest of each preset is compared by record equality with the steps swapped
        // in.
        Assert.Equal(book.Presets, read.Presets, (a, b) => a.Steps.SequenceEqual(b.Steps) && a with { Steps = b.Steps } == b);
        // Allowed ids and type defaults are compared in sorted order, since their order isn't part
        // of the book.
        Assert.Equal(book.Allowed.Order(), read.Allowed.Order());
        Assert.Equal(book.TypeDefaults.OrderBy(pair => pair.Key), read.TypeDefaults.OrderBy(pair => pair.Key));
        Assert.Equal("p2", read.OverrideFor("Slot 1", 1001));
    }

    [Fact]
    public void PresetJson_clamps_what_it_reads_and_refuses_what_is_not_a_book()
    {
        // Each bad value tests one rule. There is a 54-character name, an oversized keep, a
        // repeated item, and a negative item and keep. There are also unknown source and auto
        // words, a preset with an empty id, and a bare number among the presets.
        var book = PresetJson.ReadBook("""
            {"presets": [{"id": "p1", "name": "  %s  ", "steps": [{"item": 7, "keep": 12000}, {"item": 7}, {"item": -2}, {"item": 3, "keep": -5}],
              "source": "elsewhere", "auto": "sometimes"}, {"id": ""}, 5],
             "allowed": [4, 0, 4, "x"], "typeDefaults": {"1": "p1", "x": "p1"}, "saves": {"s": {"12": "p1", "a": "p1"}}}
            """.Replace("%s", new string('n', 50)))!;
        var preset = Assert.Single(book.Presets);
        // The padded 54-character name is cut to 40.
        Assert.Equal(40, preset.Name.Length);
        // Keep 12000 is capped at 9999, the repeated 7 and the negative item are dropped, and keep
        // -5 becomes 0.
        Assert.Equal(new[] { new BaitStep(7, 9999), new BaitStep(3, 0) }, preset.Steps);
        // Unknown source and auto fall back to BagThenHome and Off, and absent flags read as last
        // resort and spoil-first on.
        Assert.Equal((true, BaitSource.BagThenHome, true, AutoRebait.Off), (preset.LastResort, preset.Source, preset.SpoilFirst, preset.Auto));
        // Allowed keeps a single 4: the duplicate, the zero and the string are dropped.
        // Non-numeric keys in typeDefaults and saves are dropped too.
        Assert.Equal(new[] { 4 }, book.Allowed);
        Assert.Equal(new[] { 1 }, book.TypeDefaults.Keys);
        Assert.Equal(new[] { 12L }, book.Overrides["s"].Keys);

        // A presets value that isn't a list makes the whole book unreadable, not empty.
        Assert.Null(PresetJson.ReadBook("{\"presets\": 1}"));
        Assert.Null(PresetJson.ReadBook("not json"));
        Assert.Null(PresetJson.ReadEdit("[1]", "New"));
        // A blank name falls back to the given default and the id stays empty for Save to fill.
        // Type ids lose the zero and the duplicate.
        var edit = PresetJson.ReadEdit("{\"name\": \" \", \"types\": [2, 0, 2, 5]}", "New")!;
        Assert.Equal(("New", ""), (edit.Preset.Name, edit.Preset.Id));
        Assert.Equal(new[] { 2, 5 }, edit.DefaultFor);
    }

    [Fact]
    public void PresetBook_save_gives_a_free_id_and_moves_the_type_defaults()
    {
        var book = Book(Preset("p1"), Preset("p3"));
        // The new id is one past the highest number in use, p4, not the gap p2. Type 2, listed
        // twice, is set once.
        var saved = book.Save(Preset(""), [2, 2]);
        Assert.Equal("p4", saved.Presets[^1].Id);
        Assert.Equal(new Dictionary<int, string> { [1] = "p1", [2] = "p4" }, saved.TypeDefaults);

        // Saving p4 again for type 1 alone leaves type 2 with no default.
        var again = saved.Save(Preset("p4") with { Name = "Renamed" }, [1]);
        Assert.Equal(3, again.Presets.Count);
        // Type 1 now points at p4, and p4's old type 2 default is dropped, since a save rewrites
        // every default for that preset.
        Assert.Equal(new Dictionary<int, string> { [1] = "p4" }, again.TypeDefaults);
        Assert.Null(again.PresetFor("s", Trap(1, type: 2)));
    }

    [Fact]
    public void PresetBook_delete_assign_and_allow_edit_a_copy()
    {
        // Overrides belong to one save key: trap 1 uses p2 in save s and falls back to its type
        // default p1 anywhere else.
        var book = Book(Preset("p1"), Preset("p2")).Assign("s", [1L, 2L], "p2");
        Assert.Equal("p2", book.PresetFor("s", Trap(1))!.Id);
        Assert.Equal("p1", book.PresetFor("other save", Trap(1))!.Id);

        // An empty preset id removes the override for the listed traps only.
        var cleared = book.Assign("s", [1L], "");
        Assert.Equal("p1", cleared.PresetFor("s", Trap(1))!.Id);
        Assert.Equal("p2", cleared.PresetFor("s", Trap(2))!.Id);

        // Deleting p1 removes the type defaults pointing at it, but the override to p2 still
        // holds.
        var deleted = book.Delete("p1");
        Assert.Equal(new[] { "p2" }, deleted.Presets.Select(preset => preset.Id));
        Assert.Empty(deleted.TypeDefaults);
        Assert.Equal("p2", deleted.PresetFor("s", Trap(1))!.Id);
        // Deleting p2 removes the overrides naming it, leaving that save's map empty.
        Assert.Empty(book.Delete("p2").Overrides["s"]);

        var edit = BookEdits.Allow(book, new PageCommand.Allow(false, [201, 201, 9]), isChinese: false);
        Assert.Equal(new[] { 202, 204 }, edit.Book.Allowed.Order());
        Assert.Equal("2 baits blocked.", edit.Message);
        // Each edit returns a new book, and the source still has all three ids allowed.
        Assert.Equal(3, book.Allowed.Count);
    }
}
