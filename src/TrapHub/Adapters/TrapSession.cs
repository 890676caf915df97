/*
 * Runs the trap plug-in frame by frame. Turn handles the keys, then reads the game on a one-second
 * clock, or on the next frame once Redraw or a loading world asks for it. Each read runs
 * preset-driven auto re-bait and hands the window and HUD new views only when something changed.
 * Page commands and hotkeys all go through Run, which calls Do, tells the player the returned
 * text, turns any exception into a logged failure and always ends in Redraw. Outside settings
 * arrive through the Use methods, and each of them also calls Redraw.
 */
using TrapHub.Core;
using UnityEngine;

namespace TrapHub.Adapters;

/// <summary>The plug-in at work: carries out what the pages and the keys ask, tells the player how
/// it went, re-baits by itself where a preset says so, and keeps the window and the HUD drawn.</summary>
internal sealed class TrapSession
{
    /// <summary>How often, in seconds, the world is read again and auto re-bait runs.</summary>
    private const float ReadEvery = 1f;

    private readonly ITrapGame _game;
    private readonly TrapPage _page;
    private readonly PresetFileOnDisk _presets;
    private readonly Action<SoundGroup, SoundMode> _setSound;
    private readonly Action<bool> _setRebait;
    private readonly Action<string> _log;
    /// <summary>
    /// Holds the world and book last drawn so Draw can skip frames where nothing changed; Forget
    /// clears it so the next Draw always sends.
    /// </summary>
    private readonly DrawnFrom _drawn = new(isPositionDrawn: false);

    /// <summary>When auto re-bait may try each refused trap again.</summary>
    private readonly Dictionary<long, float> _retryAt = [];

    private KeyCode _panelKey, _checkKey;
    /// <summary>
    /// _isReadDue starts true, so the first Turn reads at once; re-bait on check is on until
    /// UseRebaitOnCheck says otherwise.
    /// </summary>
    private bool _isPanelKeyShift, _isRebaitOnCheck = true, _isSoundsElsewhere, _isPageTyping, _isReadDue = true;
    /// <summary>
    /// Starts empty, so the window shows no sound modes until UseSounds is called.
    /// </summary>
    private IReadOnlyDictionary<SoundGroup, SoundMode> _sounds = new Dictionary<SoundGroup, SoundMode>();
    /// <summary>
    /// Game time after which the next periodic read is due; starting at 0 makes any first time
    /// pass.
    /// </summary>
    private float _nextRead;

    /// <summary>The catalogue the open window has, and the note it was last given.</summary>
    private TrapCatalog? _catalogShown;
    /// <summary>
    /// Lets Draw skip sending the same not-ready note on every frame while loading; it is cleared
    /// whenever a ready world is drawn or Redraw runs.
    /// </summary>
    private string? _noteShown;

    public TrapSession(ITrapGame game, TrapPage page, PresetFileOnDisk presets, Action<SoundGroup, SoundMode> setSound,
        Action<bool> setRebait, Action<string> log)
    {
        (_game, _page, _presets, _setSound, _setRebait, _log) = (game, page, presets, setSound, setRebait, log);
        // From here on, the page's commands take the same path as the hotkeys.
        page.OnCommand = Run;
    }

    public void UseControls(KeyCode panelKey, bool isPanelKeyShift, KeyCode checkKey)
    {
        (_panelKey, _isPanelKeyShift, _checkKey) = (panelKey, isPanelKeyShift, checkKey);
        // A changed setting alters what the views show, so force a read and full draw on the next
        // Turn.
        Redraw();
    }

    public void UseRebaitOnCheck(bool isOn)
    {
        _isRebaitOnCheck = isOn;
        Redraw();
    }

    public void UseSounds(IReadOnlyDictionary<SoundGroup, SoundMode> modes, bool isElsewhere)
    {
        (_sounds, _isSoundsElsewhere) = (modes, isElsewhere);
        Redraw();
    }

    private bool IsChinese => _page.IsChinese;

    /// <summary>
    /// Asked of the preset file on each use, in the page's current language.
    /// </summary>
    private PresetBook Book => _presets.Book(IsChinese);

    /// <summary>One frame: the keys; then, about once a second, after a command, or every frame
    /// while the catalogue loads, a read, auto re-bait and drawing.</summary>
    public void Turn(float now)
    {
        Keys();
        // Example: a read at now = 10 sets _nextRead to 11, so a Turn at 10.5 returns here unless
        // _isReadDue was set in between.
        if (!_isReadDue && now < _nextRead)
            return;
        _isReadDue = false;
        _nextRead = now + ReadEvery;

        var read = _game.Read();
        if (read is TrapRead.Ready ready && TrapRun.HasAuto(Book))
        {
            var outcome = TrapRun.Auto(_game, ready.World, Book, now, _retryAt);
            // A shown outcome is read as Baited for its count, and the world is read again so Draw
            // shows the new bait, not the state before it.
            if (TrapMessages.IsWorthShowing(outcome))
            {
                _page.Tell(Texts.AutoBaited.Say(IsChinese, ((TrapOutcome.Baited)outcome).Count));
                read = _game.Read();
            }
        }
        Draw(read);
    }

    /// <summary>The window key (with Shift while PanelKeyShift) and the check key; both wait while
    /// the player types in the game or in the window.</summary>
    private void Keys()
    {
        // While the game's text input or the window's field has focus, keys are text and not
        // commands; _isPageTyping comes from the page's Focus command.
        if (GameKeys.IsGameTyping || _isPageTyping)
            return;
        // The else-if lets one frame run at most one key command, and the window key wins when
        // both are pressed.
        if (IsPressed(_panelKey) && (!_isPanelKeyShift || GameKeys.IsShiftHeld()))
            Run(new PageCommand.Toggle());
        else if (IsPressed(_checkKey))
            Run(new PageCommand.CheckAll(IsThisFloor: false));
    }

    /// <summary>
    /// An unset key (None) never counts as pressed.
    /// </summary>
    private static bool IsPressed(KeyCode key) => key != KeyCode.None && Input.GetKeyDown(key);

    private void Run(PageCommand command)
    {
        try
        {
            // Only a non-null answer is passed to the page.
            if (Do(command) is { } told)
                _page.Tell(told);
        }
        catch (Exception ex)
        {
            // The full exception goes to the log, while the player sees only the generic failure
            // text, so a failing command never escapes Run.
            _log($"{command} failed: {ex}");
            _page.Tell(Texts.Failed.Pick(IsChinese));
        }
        // Runs after failures too, since a command may have changed the world before throwing.
        Redraw();
    }

    /// <summary>Carries out a command; the answer is what to tell the player, or null.</summary>
    private string? Do(PageCommand command)
    {
        var zh = IsChinese;
        switch (command)
        {
            // Case order matters: a Toggle while shown falls through to Close and hides, so only a
            // Toggle while hidden reaches the Show case.
            case PageCommand.Toggle when _page.IsShown:
            case PageCommand.Close:
                _page.Hide();
                return null;
            case PageCommand.Toggle:
                _page.Show();
                // Clearing _catalogShown makes the next Draw send the catalogue again to the newly
                // shown or reloaded window.
                _catalogShown = null;
                return null;
            case PageCommand.Ready:
                _catalogShown = null;
                return null;
            case PageCommand.NoScript:
                _log("the window's script could not run");
                return null;
            case PageCommand.Note note:
                _log("page: " + note.Text);
                return null;
            case PageCommand.Focus focus:
                _isPageTyping = focus.IsTyping;
                return null;
            case PageCommand.TakeAll:
                // A null floor means every floor.
                return Say(TrapRun.TakeAll(_game, null));
            case PageCommand.TakeFloor:
                return Say(TrapRun.TakeAll(_game, Floor()));
            case PageCommand.RebaitAll:
                return Say(TrapRun.RebaitAll(_game, Book));
            case PageCommand.CheckAll check:
                // The check key always passes IsThisFloor false; only the page asks for one floor.
                return Say(TrapRun.CheckAll(_game, Book, check.IsThisFloor ? Floor() : null, _isRebaitOnCheck));
            case PageCommand.RebaitOnCheck rebait:
                // The field is not changed here; _isRebaitOnCheck changes only through
                // UseRebaitOnCheck.
                _setRebait(rebait.IsOn);
                return null;
            case PageCommand.Rebait one:
                return Say(TrapRun.Rebait(_game, Book, one.TrapId));
            case PageCommand.Take one:
                return Say(TrapRun.Take(_game, one.TrapId));
            case PageCommand.Dismantle one:
                return Say(TrapRun.Dismantle(_game, one.TrapId));
            case PageCommand.Assign assign:
                return Assign(assign, zh);
            case PageCommand.SavePreset save:
                // JSON that ReadEdit rejects gives PresetBad and leaves the preset file untouched.
                return PresetJson.ReadEdit(save.Json, Texts.NewPresetName.Pick(zh)) is { } edit
                    ? _presets.Edit(book => new BookEdit(book.Save(edit.Preset, edit.DefaultFor), Texts.PresetSaved.Say(zh, edit.Preset.Name)), zh)
                    : Texts.PresetBad.Pick(zh);
            case PageCommand.DeletePreset delete:
                // The deleted preset's name is taken from the book passed in, falling back to its
                // id.
                return _presets.Edit(book => new BookEdit(book.Delete(delete.PresetId),
                    Texts.PresetDeleted.Say(zh, book.Find(delete.PresetId)?.Name ?? delete.PresetId)), zh);
            case PageCommand.Allow allow:
                return _presets.Edit(book => BookEdits.Allow(book, allow, zh), zh);
            case PageCommand.Sound sound:
                // The sound is set even while sounds are handled elsewhere; only the message
                // differs.
                var told = _isSoundsElsewhere
                    ? Texts.SoundsElsewhere.Pick(zh)
                    : Texts.SoundSet.Say(zh, Sounds.GroupName(sound.Group).Pick(zh), Sounds.ModeLabel(sound.Mode).Pick(zh));
                _setSound(sound.Group, sound.Mode);
                return told;
            // Any other command is ignored and tells nothing.
            default:
                return null;
        }
    }

    /// <summary>Traps get a preset of their own under this save, or go back to their type's.</summary>
    private string Assign(PageCommand.Assign assign, bool zh)
    {
        var read = _game.Read();
        // Assignments are kept per save, so a ready world with no SaveKey gets NoSave, and a world
        // that isn't ready gets the same note Draw shows.
        if (read is not TrapRead.Ready { World.SaveKey: { } save })
            return read is TrapRead.Ready ? Texts.NoSave.Pick(zh) : Note(read, zh);
        // Duplicates count once: ids 4, 4, 7 tell the player 2 traps.
        var count = assign.TrapIds.Distinct().Count();
        return _presets.Edit(book => new BookEdit(book.Assign(save, assign.TrapIds, assign.PresetId),
            assign.PresetId.Length == 0
                ? Texts.AssignedDefault.Say(zh, count)
                : Texts.AssignedOwn.Say(zh, count, book.Find(assign.PresetId)?.Name ?? assign.PresetId)), zh);
    }

    /// <summary>
    /// Reads the game anew; null while the world isn't ready.
    /// </summary>
    private int? Floor() => (_game.Read() as TrapRead.Ready)?.World.PlayerFloor;

    /// <summary>What the player is told of an outcome.</summary>
    private string Say(TrapOutcome outcome)
    {
        var zh = IsChinese;
        return outcome switch
        {
            TrapOutcome.NoGame => Texts.NoGame.Pick(zh),
            TrapOutcome.NotReady not => Texts.NotReady.Say(zh, not.Reason),
            TrapOutcome.Gone => Texts.Gone.Pick(zh),
            TrapOutcome.Taking { Count: 0 } taking => Problems(taking, zh)!,
            TrapOutcome.Taking taking => Join(taking.Count > 1 && taking.Floors == 1
                ? Texts.TakingOneFloor.Say(zh, taking.Count)
                : Texts.Taking.Say(zh, taking.Count, taking.Floors), Problems(taking, zh))!,
            TrapOutcome.NothingToTake { AlreadyQueued: > 0 } queued => Texts.AlreadyTaking.Say(zh, queued.AlreadyQueued),
            TrapOutcome.NothingToTake => Texts.NothingToTake.Pick(zh),
            TrapOutcome.Baited baited => Join(baited.Count > 0 ? Texts.BaitedCount.Say(zh, baited.Count) : null, Problems(baited, zh))!,
            TrapOutcome.NothingToBait => Texts.NothingToBait.Pick(zh),
            TrapOutcome.BaitedOne one => Texts.BaitedOne.Say(zh, one.Trap, one.Bait),
            TrapOutcome.AlreadyBaited already => Texts.AlreadyBaited.Say(zh, already.Trap),
            TrapOutcome.CantBait cant => Texts.CantBait.Say(zh, cant.Trap),
            TrapOutcome.NoPreset none => Texts.NoPreset.Say(zh, none.Trap),
            TrapOutcome.NoBaitLeft left => Texts.NoBaitLeft.Say(zh, left.Trap, left.Preset),
            TrapOutcome.Dismantling dismantling => Texts.Dismantling.Say(zh, dismantling.Trap),
            TrapOutcome.Refused refused => Texts.Refused.Say(zh, refused.Trap),
            TrapOutcome.Checked check when TrapMessages.CheckedCount(check) is > 0 and var count =>
                Join(Texts.CheckPop.Say(zh, count), Join(Problems(check.Take, zh), Problems(check.Bait, zh)))!,
            TrapOutcome.Checked check => Join(Problems(check.Take, zh), Problems(check.Bait, zh)) ?? Texts.NothingToCheck.Pick(zh),
            _ => throw new InvalidOperationException("unknown trap outcome " + outcome),
        };
    }

    /// <summary>What went wrong in a run over many traps: traps with no bait, and refusals.</summary>
    private static string? Problems(TrapOutcome outcome, bool zh) => outcome switch
    {
        TrapOutcome.Taking { RefusedCount: > 0 } taking => Texts.GameRefused.Say(zh, taking.RefusedCount),
        TrapOutcome.Baited baited => Join(baited.NoBait > 0 ? Texts.HadNoBait.Say(zh, baited.NoBait) : null,
            baited.RefusedCount > 0 ? Texts.GameRefused.Say(zh, baited.RefusedCount) : null),
        _ => null,
    };

    /// <summary>
    /// Joins with one space and drops nulls: Join("A", null) is "A", and Join(null, null) is null,
    /// which lets Say fall back with ??.
    /// </summary>
    private static string? Join(string? first, string? second) =>
        first == null ? second : second == null ? first : first + " " + second;

    /// <summary>Why traps can't be managed now.</summary>
    private static string Note(TrapRead read, bool zh) =>
        read is TrapRead.NotReady not ? Texts.NotReady.Say(zh, not.Reason) : Texts.NoGame.Pick(zh);

    /// <summary>Draws on the next frame, whatever was drawn before.</summary>
    private void Redraw()
    {
        // All three are reset so that neither Draw's same-world check nor its note check skips,
        // and Turn reads on the next frame whatever the clock says.
        _drawn.Forget();
        _noteShown = null;
        _isReadDue = true;
    }

    /// <summary>Hands the open window and the HUD what they show, when it changed.</summary>
    private void Draw(TrapRead read)
    {
        var zh = IsChinese;
        if (read is not TrapRead.Ready { World: var world })
        {
            // After this, the first ready world is always drawn in full.
            _drawn.Forget();
            // While the catalogue loads, read again on the next frame.
            _isReadDue = read is TrapRead.NotReady { IsStillLoading: true };
            var note = Note(read, zh);
            if (note == _noteShown)
                return;
            _noteShown = note;
            if (_page.IsShown)
                _page.State(TrapView.NotReady(note, Settings()));
            // The HUD always gets its not-ready view, with 0 and no catalogue, while the window
            // gets a state only when shown.
            _page.Hud(HudView.NotReady(), 0, null, zh);
            return;
        }

        var book = Book;
        if (_drawn.IsSame(world, book))
            return;
        _noteShown = null;
        if (_page.IsShown)
        {
            // Catalogues are compared by reference, so the catalogue is sent only for a different
            // object or after Toggle or Ready cleared _catalogShown.
            if (!ReferenceEquals(_catalogShown, world.Catalog))
            {
                _page.Catalog(PageWords.Script(zh), CatalogView.Write(world.Catalog));
                _catalogShown = world.Catalog;
            }
            _page.State(TrapView.Ready(world, book, Settings()));
        }
        // The HUD is updated whether or not the window is shown.
        _page.Hud(HudView.Ready(world, book, _game.FloorCost, _isRebaitOnCheck, KeyName(_checkKey)), TrapView.NeedsYou(world), world.Catalog, zh);
        _drawn.Remember(world, book);
    }

    /// <summary>
    /// A window key that needs Shift reads, for example, Shift+F7; an unset key shows as empty
    /// text.
    /// </summary>
    private ViewSettings Settings() => new(_sounds, _isSoundsElsewhere,
        _panelKey == KeyCode.None ? "" : (_isPanelKeyShift ? "Shift+" : "") + _panelKey, KeyName(_checkKey));

    private static string KeyName(KeyCode key) => key == KeyCode.None ? "" : key.ToString();
}
