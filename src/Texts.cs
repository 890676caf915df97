/*
 * Holds every player-facing string as a Phrase pairing English with Chinese wording, plus Counted
 * values that pair a one-item Phrase with a many-item Phrase. Most fields are standalone messages
 * whose positional {0} and {1} placeholders are filled by the caller. Page instead maps short keys
 * to panel labels. A few fields are defined once and then reused inside Page. The shared log path
 * is written into several messages when the class initialises.
 */
using System.Collections.Generic;
using ExiledToolkit.Kit;

namespace TrapHub.Core
{
    /// <summary>Every line Trap Hub writes, in English and Chinese.</summary>
    public static class Texts
    {
        /// <summary>
        /// This is a const, and it is interpolated into ReadFailed, Failed, NotRead and NotSaved,
        /// so changing it updates all four messages. It is private, so other code sees the path
        /// only through those messages.
        /// </summary>
        private const string Log = "BepInEx/LogOutput.log";

        /// <summary>
        /// The name of the first preset, made when there is no preset book yet. The "newPreset" page
        /// label is a separate Phrase with different Chinese wording, so editing one does not change
        /// the other.
        /// </summary>
        public static readonly Phrase FirstPresetName = new("Any universal bait", "任意广谱诱饵");

        /// <summary>The name of a preset you make for yourself.</summary>
        public static readonly Phrase NewPresetName = new("New preset", "新预设");

        public static readonly Phrase NoGame = new("Load a game first.", "请先载入游戏。");
        /// <summary>
        /// NotReady wraps one of the four reason phrases that follow. Those are lowercase fragments
        /// with no closing stop because NotReady supplies the full stop itself. For example, Away
        /// yields "Can't manage traps right now: you are away from home."
        /// </summary>
        public static readonly Phrase NotReady = new("Can't manage traps right now: {0}.", "现在无法管理陷阱：{0}。");
        public static readonly Phrase NoWorld = new("the game world is not loaded", "游戏世界尚未载入");
        public static readonly Phrase Away = new("you are away from home", "你不在家中");
        public static readonly Phrase Loading = new("the trap list is still loading", "陷阱列表仍在载入");
        /// <summary>
        /// Unlike Failed further down, this is a fragment meant to sit inside NotReady, so it ends
        /// on the log path and leaves the full stop to NotReady.
        /// </summary>
        public static readonly Phrase ReadFailed = new($"the traps could not be read, see {Log}", $"无法读取陷阱，详见 {Log}");
        public static readonly Phrase Gone = new("That trap is gone.", "这个陷阱已经不在了。");

        /// <summary>
        /// Each Counted takes the one-item Phrase first and the many-item Phrase second. The
        /// English one-item text spells out 1, but its Chinese text still contains {0}, because the
        /// Chinese wording does not change with number. The count therefore has to be passed as {0}
        /// even when it is 1, or the Chinese line cannot show the number.
        /// </summary>
        public static readonly Counted BaitedCount = new(new Phrase("Baited 1 trap.", "已为 {0} 个陷阱布饵。"),
            new Phrase("Baited {0} traps.", "已为 {0} 个陷阱布饵。"));

        /// <summary>
        /// This counts the same way as BaitedCount but carries an "Auto re-bait" prefix. That lets
        /// an automatic re-bait be told apart from one the player asked for.
        /// </summary>
        public static readonly Counted AutoBaited = new(new Phrase("Auto re-bait: baited 1 trap.", "自动布饵：已为 {0} 个陷阱布饵。"),
            new Phrase("Auto re-bait: baited {0} traps.", "自动布饵：已为 {0} 个陷阱布饵。"));

        /// <summary>
        /// The English one-item text still says "1 trap" and not "1 traps", which is why a Counted
        /// is used here rather than a single Phrase with {0}.
        /// </summary>
        public static readonly Counted HadNoBait = new(new Phrase("1 trap had no allowed bait left.", "{0} 个陷阱没有可用的允许诱饵。"),
            new Phrase("{0} traps had no allowed bait left.", "{0} 个陷阱没有可用的允许诱饵。"));

        /// <summary>
        /// The Chinese text keeps the English name Trap Hub. Source, further down, is the one place
        /// that translates the name.
        /// </summary>
        public static readonly Counted GameRefused = new(new Phrase("The game would not let Trap Hub handle 1 trap.", "游戏不允许 Trap Hub 处理 {0} 个陷阱。"),
            new Phrase("The game would not let Trap Hub handle {0} traps.", "游戏不允许 Trap Hub 处理 {0} 个陷阱。"));

        /// <summary>
        /// {0} is the trap and {1} the bait. The Chinese text has no spaces around the placeholders
        /// because Chinese does not separate words with spaces.
        /// </summary>
        public static readonly Phrase BaitedOne = new("{0} baited with {1}.", "{0}已放置{1}作诱饵。");
        public static readonly Phrase NothingToBait = new("Every trap that can take bait has some.", "所有可布饵的陷阱都已有诱饵。");
        public static readonly Phrase AlreadyBaited = new("{0} already has bait.", "{0}已有诱饵。");
        public static readonly Phrase CantBait = new("{0} can't take bait now.", "{0}现在无法放置诱饵。");
        /// <summary>
        /// {0} is the trap. The tab name is quoted with 「」 in Chinese and left bare in English.
        /// These quoting styles are repeated in the preset messages.
        /// </summary>
        public static readonly Phrase NoPreset = new("{0} has no bait preset. Pick one in the Traps tab.", "{0}没有诱饵预设。请在「陷阱」页选择一个。");
        /// <summary>
        /// The arguments are in the order trap, then preset name.
        /// </summary>
        public static readonly Phrase NoBaitLeft = new("No allowed bait left for {0} (preset {1}).", "{0}没有可用的允许诱饵（预设「{1}」）。");

        /// <summary>
        /// The many-item form takes two arguments, the trap count and then the floor count, while
        /// the one-item form uses neither. Several traps on a single floor use TakingOneFloor
        /// instead, so three traps on one floor read "Collecting from 3 traps on 1 floor." and not
        /// "on 1 floors".
        /// </summary>
        public static readonly Counted Taking = new(new Phrase("Collecting from 1 trap.", "正在从 {0} 个陷阱拾取猎物。"),
            new Phrase("Collecting from {0} traps on {1} floors.", "正在从 {0} 个陷阱拾取猎物（{1} 个楼层）。"));

        public static readonly Phrase TakingOneFloor = new("Collecting from {0} traps on 1 floor.", "正在从 {0} 个陷阱拾取猎物（1 个楼层）。");
        public static readonly Phrase NothingToTake = new("No catches to collect.", "没有可拾取的猎物。");
        /// <summary>
        /// {0} is the number of traps already waiting in the queue, so this message only needs that
        /// one count.
        /// </summary>
        public static readonly Phrase AlreadyTaking = new("No new catches to collect. Already queued: {0}.", "没有新的猎物可拾取。已在队列中：{0} 个。");
        /// <summary>
        /// This message covers both halves of a check: it reads as nothing to collect and nothing
        /// to bait, which matches NothingToTake and NothingToBait put together.
        /// </summary>
        public static readonly Phrase NothingToCheck = new("Nothing to check: no catches waiting and every trap that can take bait has some.", "无需巡查：没有待拾取的猎物，所有可布饵的陷阱都已有诱饵。");
        /// <summary>
        /// This is a short label carrying a count, for example "Check x4". The Chinese text uses
        /// the multiplication sign × in place of the letter x.
        /// </summary>
        public static readonly Phrase CheckPop = new("Check x{0}", "巡查 ×{0}");
        public static readonly Phrase Dismantling = new("Dismantling {0}.", "正在拆除{0}。");
        public static readonly Phrase Refused = new("The game would not do that for {0}.", "游戏拒绝了对{0}的操作。");
        /// <summary>
        /// This is the only field where the Chinese translates the name Trap Hub, as 陷阱中心.
        /// </summary>
        public static readonly Phrase Source = new("Trap Hub", "陷阱中心");
        /// <summary>
        /// This is a complete sentence that ends with a full stop after the log path. It is not a
        /// fragment like ReadFailed.
        /// </summary>
        public static readonly Phrase Failed = new($"Trap Hub failed, see {Log}.", $"Trap Hub 出错，详见 {Log}。");

        /// <summary>
        /// {0} is the preset name. Chinese wraps it in 「」, while English leaves it bare.
        /// </summary>
        public static readonly Phrase PresetSaved = new("Preset {0} saved.", "预设「{0}」已保存。");
        public static readonly Phrase PresetDeleted = new("Preset {0} deleted.", "预设「{0}」已删除。");
        public static readonly Phrase PresetBad = new("That preset could not be read.", "无法读取该预设。");

        /// <summary>
        /// {0} is the trap count and {1} the preset name. The English one-item form skips {0} but
        /// still uses {1}, so both arguments must be passed, in this order, for either form to read
        /// correctly.
        /// </summary>
        public static readonly Counted AssignedOwn = new(new Phrase("1 trap now uses {1}.", "{0} 个陷阱现在使用「{1}」。"),
            new Phrase("{0} traps now use {1}.", "{0} 个陷阱现在使用「{1}」。"));

        /// <summary>
        /// Only the count is used here. No preset name is needed because each trap falls back to
        /// its own type's default.
        /// </summary>
        public static readonly Counted AssignedDefault = new(new Phrase("1 trap now uses its type's default.", "{0} 个陷阱现在使用类型默认预设。"),
            new Phrase("{0} traps now use their type's default.", "{0} 个陷阱现在使用类型默认预设。"));

        /// <summary>
        /// This message is for the case where choices cannot be kept at all because the game has no
        /// save yet. It differs from NotRead and NotSaved, which are about the settings file.
        /// </summary>
        public static readonly Phrase NoSave = new("Trap choices are kept per save, and this game has no save yet. Save the game first.", "陷阱的预设选择按存档保存，而这局游戏还没有存档。请先保存游戏。");
        /// <summary>
        /// NotRead promises that nothing was changed. NotSaved promises that the change holds until
        /// the game closes. The two messages describe different outcomes, so they should not be
        /// swapped or merged.
        /// </summary>
        public static readonly Phrase NotRead = new($"trap-hub.json could not be read, so nothing was changed. Close any program that has it open and try again. See {Log}.", $"无法读取 trap-hub.json，所以没有做任何更改。请关闭打开它的程序后重试。详见 {Log}。");
        public static readonly Phrase NotSaved = new($"trap-hub.json could not be written, so the change lasts until the game is closed. See {Log}.", $"无法写入 trap-hub.json，更改只在关闭游戏前有效。详见 {Log}。");

        /// <summary>
        /// The Chinese 种 counts kinds of bait, matching the English "baits" as item kinds and not
        /// quantities.
        /// </summary>
        public static readonly Counted AllowedCount = new(new Phrase("1 bait allowed.", "已允许 {0} 种诱饵。"),
            new Phrase("{0} baits allowed.", "已允许 {0} 种诱饵。"));

        public static readonly Counted BlockedCount = new(new Phrase("1 bait blocked.", "已禁止 {0} 种诱饵。"),
            new Phrase("{0} baits blocked.", "已禁止 {0} 种诱饵。"));

        /// <summary>
        /// This joins two arguments with a colon. The Chinese text uses the full-width colon and
        /// full stop.
        /// </summary>
        public static readonly Phrase SoundSet = new("{0}: {1}.", "{0}：{1}。");
        /// <summary>
        /// This field is also placed in Page under the key quietTraps, so this one wording serves
        /// both as a message and as a panel label.
        /// </summary>
        public static readonly Phrase SoundsElsewhere = new("Quiet Traps is installed, so it handles catch sounds.", "已安装 Quiet Traps，捕获声音由它处理。");

        /// <summary>
        /// The three sound labels here and the three mode labels below also appear in Page under
        /// sCage, sNet, sOther, mNormal, mOnce and mMuted. Each wording therefore has one source,
        /// and editing a field here changes the matching panel label too.
        /// </summary>
        public static readonly Phrase SoundCage = new("Live Capture Cage", "活捉笼");
        public static readonly Phrase SoundNet = new("Simple Bird Net", "简易捕鸟网");
        /// <summary>
        /// This one label covers three trap types at once, listed in the same order in both
        /// languages.
        /// </summary>
        public static readonly Phrase SoundOther = new("Mousetrap, Iron Animal Trap, Auto Trap Cage", "简易捕鼠夹、铁制捕兽夹、自动诱捕笼");

        /// <summary>
        /// These mode names can fill the second slot of SoundSet, giving for example "Live Capture
        /// Cage: Muted." when paired with SoundCage.
        /// </summary>
        public static readonly Phrase ModeNormal = new("Normal", "正常");
        public static readonly Phrase ModeOnce = new("Chime once", "只响一次");
        public static readonly Phrase ModeMuted = new("Muted", "静音");

        /// <summary>
        /// This list pairs each panel key with its Phrase. Static fields initialise in declaration
        /// order, so Page is built after SoundCage, ModeNormal, SoundsElsewhere and the rest, and
        /// the entries that reuse them get real values. Moving Page above those fields would leave
        /// those entries null. Placeholders are positional, so a translation may reorder them. For
        /// example, hFoot puts {1} (floors) before {0} (traps) in Chinese, so 7 traps on 2 floors
        /// gives "2 个楼层的 7 个陷阱". The hFoot, hFootOneFloor and hFootOne entries split by count the
        /// same way Taking and TakingOneFloor do.
        /// </summary>
        public static readonly IReadOnlyList<(string Name, Phrase Text)> Page = new (string, Phrase)[]
        {
            // Top bar.
            ("tabTraps", new Phrase("Traps", "陷阱")),
            ("tabBait", new Phrase("Bait", "诱饵")),
            ("tabSettings", new Phrase("Settings", "设置")),

            // To-do panel.
            ("nTrap", new Phrase("1 trap", "1 个陷阱")),
            ("nTraps", new Phrase("{0} traps", "{0} 个陷阱")),
            ("sumNeed", new Phrase("{0} need you", "{0} 个需要处理")),

            // Traps shelf.
            ("floor", new Phrase("Floor {0}", "{0} 楼")),
            ("here", new Phrase("You are here", "你在这里")),

            // Trap cards.
            ("stArmed", new Phrase("Armed", "已布置")),
            ("stPrey", new Phrase("Prey", "有猎物")),
            ("stNoBait", new Phrase("No bait", "未布饵")),
            ("stHalted", new Phrase("Full", "已满")),
            ("caught", new Phrase("Caught: {0}", "已捕获：{0}")),
            ("next", new Phrase("Re-bait uses: {0}", "布饵将使用：{0}")),
            ("nextShort", new Phrase("Empty, will use {0}", "空置，将使用{0}")),
            ("nextNone", new Phrase("No allowed bait left for its preset", "该预设没有可用的允许诱饵")),
            ("catches", new Phrase("{0} catches left", "还能捕获 {0} 次")),
            ("breaks", new Phrase("Breaks on its next catch", "下次捕获后损坏")),
            ("store", new Phrase("Catches stored: {0}", "已储存的猎物：{0}")),
            ("queued", new Phrase("Queued", "已排队")),

            // Card buttons.
            ("take", new Phrase("Take", "拾取")),
            ("rebait", new Phrase("Re-bait", "布饵")),
            ("dismantle", new Phrase("Dismantle", "拆除")),
            ("confirm", new Phrase("Sure?", "确定？")),

            // Trap detail, one trap.
            ("preset", new Phrase("Bait preset", "诱饵预设")),
            ("typeDefault", new Phrase("Default ({0})", "默认（{0}）")),
            ("useDefault", new Phrase("Default", "默认")),
            ("ownPick", new Phrase("Custom", "自定义")),
            ("none", new Phrase("None", "无")),

            // Filters.
            ("empty", new Phrase("No traps placed at home yet.", "家里还没有放置陷阱。")),
            ("noMatch", new Phrase("No traps match.", "没有符合条件的陷阱。")),
            ("keepN", new Phrase("keep {0}", "保留 {0}")),
            ("notTaken", new Phrase("This trap can't use this bait", "此陷阱不能用这种诱饵")),
            ("oddsNow", new Phrase("Catch odds now", "当前捕获率")),
            ("otherPrey", new Phrase("Other prey", "其他猎物")),
            ("nothing", new Phrase("Nothing", "没有收获")),
            ("wear", new Phrase("Wear", "耐久")),
            ("needsYou", new Phrase("Needs you", "需要处理")),
            ("fAll", new Phrase("All", "全部")),
            ("allFine", new Phrase("All your traps are armed and baited.", "所有陷阱都已布置并有诱饵。")),
            ("fBreaks", new Phrase("About to break", "即将损坏")),

            // Check all.
            ("findTrap", new Phrase("Find a trap, room or prey", "查找陷阱、房间或猎物")),
            ("checkAll", new Phrase("Check all traps ({0})", "巡查所有陷阱（{0}）")),
            ("checkNote", new Phrase("Traps to collect from: {0}. Traps to bait: {1}.", "待拾取的陷阱：{0} 个。待布饵的陷阱：{1} 个。")),
            ("checkFloor", new Phrase("This floor only ({0})", "仅本层（{0}）")),
            ("takeOnly", new Phrase("Collect only ({0})", "只拾取（{0}）")),
            ("baitOnly", new Phrase("Bait only ({0})", "只布饵（{0}）")),
            ("tCollect", new Phrase("Collect", "拾取")),
            ("tBait", new Phrase("Bait", "布饵")),
            ("tNoBaitLeft", new Phrase("No bait left", "没有可用诱饵")),
            ("tNoBaitLeftSub", new Phrase("Allow more bait, or add some to its preset", "允许更多诱饵，或在预设中添加诱饵")),
            ("tBreaks", new Phrase("Breaks soon", "即将损坏")),

            // Detail pages.
            ("back", new Phrase("Back", "返回")),
            ("thisTrap", new Phrase("This trap", "此陷阱")),
            ("nextBait", new Phrase("Next bait", "下一个诱饵")),
            ("inTrap", new Phrase("In the trap", "陷阱内")),
            ("noSaveYet", new Phrase("Save the game once to pick presets per trap.", "保存一次游戏后即可为每个陷阱选择预设。")),

            // Presets.
            ("tabPresets", new Phrase("Bait presets", "诱饵预设")),
            ("typeUses", new Phrase("Each trap type uses", "各类陷阱默认使用")),
            ("newPreset", new Phrase("New preset", "新建预设")),
            ("name", new Phrase("Name", "名称")),
            ("steps", new Phrase("Bait order", "诱饵顺序")),
            ("stepsNote", new Phrase("Trap Hub uses the first bait in this list that you have more of than its Keep number.", "Trap Hub 会使用列表中第一个数量多于「保留」数的诱饵。")),
            ("noSteps", new Phrase("No baits yet. Add some below.", "还没有诱饵，请在下方添加。")),
            ("keep", new Phrase("Keep", "保留")),
            ("own", new Phrase("You have {0}", "你有 {0} 个")),
            ("notAllowed", new Phrase("Not allowed, skipped", "未允许，跳过")),
            ("lastResort", new Phrase("Then any allowed universal bait", "最后使用任意允许的广谱诱饵")),
            ("rules", new Phrase("Rules", "规则")),
            ("source", new Phrase("Take bait from", "诱饵来源")),
            ("srcBag", new Phrase("Bag only", "仅背包")),
            ("srcHome", new Phrase("Bag, then home storage", "先背包，再家中储物")),
            ("spoilFirst", new Phrase("Use the food closest to spoiling first", "优先使用快过期的食物")),
            ("auto", new Phrase("Auto re-bait", "自动布饵")),
            ("autoOff", new Phrase("Off", "关闭")),
            ("autoNearby", new Phrase("On my floor", "在我所在楼层")),
            ("autoAlways", new Phrase("Always", "始终")),
            ("autoNote", new Phrase("Baits empty traps from this preset without you walking over to them.", "自动用此预设为空陷阱布饵，不用走过去。")),
            ("defaultFor", new Phrase("Default for", "默认用于")),
            ("save", new Phrase("Save", "保存")),
            ("delete", new Phrase("Delete", "删除")),
            ("addBait", new Phrase("Add a bait", "添加诱饵")),
            ("search", new Phrase("Search", "搜索")),
            ("usedBy", new Phrase("Traps using it", "使用此预设的陷阱")),
            ("usedNone", new Phrase("No trap uses this preset yet.", "还没有陷阱使用此预设。")),
            ("more", new Phrase("{0} more. Search to narrow the list.", "还有 {0} 个，请搜索以缩小范围。")),
            ("unsaved", new Phrase("Unsaved changes", "有未保存的更改")),

            // Allowed bait.
            ("tabAllowed", new Phrase("Allowed bait", "允许的诱饵")),
            ("allowedNote", new Phrase("Trap Hub only puts bait you allow here in your traps. Everything starts blocked.", "Trap Hub 只会把你在这里允许的诱饵放进陷阱。所有物品默认禁止。")),
            ("fOwned", new Phrase("I own", "我拥有的")),
            ("fAllowed", new Phrase("Allowed", "已允许")),
            ("fBlocked", new Phrase("Blocked", "已禁止")),
            ("fInPreset", new Phrase("In a preset", "在预设中")),
            ("kUniversal", new Phrase("Universal", "广谱诱饵")),
            ("kPreference", new Phrase("Preference", "偏好诱饵")),
            ("kSpecialized", new Phrase("Specialized", "专精诱饵")),
            ("kBalanced", new Phrase("Balanced", "均衡诱饵")),
            ("kOther", new Phrase("Other", "其他")),
            ("allowPresets", new Phrase("Allow everything in my presets", "允许预设中的全部诱饵")),
            ("allowUniversal", new Phrase("Allow universal bait I own", "允许我拥有的广谱诱饵")),
            ("allowShown", new Phrase("Allow all shown", "允许全部显示的")),
            ("blockShown", new Phrase("Block all shown", "禁止全部显示的")),
            ("allowed", new Phrase("Allowed", "已允许")),
            ("blocked", new Phrase("Blocked", "已禁止")),
            ("allow", new Phrase("Allow", "允许")),
            ("block", new Phrase("Block", "禁止")),
            ("noBaitMatch", new Phrase("No bait matches these filters.", "没有符合筛选条件的诱饵。")),
            ("inPresets", new Phrase("In your presets", "在你的预设中")),
            ("presetStep", new Phrase("{0}, step {1}", "{0}，第 {1} 步")),
            ("skipped", new Phrase("Skipped while blocked", "禁止期间会被跳过")),
            ("notInPresets", new Phrase("Not in any preset.", "不在任何预设中。")),
            ("drawsIn", new Phrase("Attracts", "吸引的猎物")),
            ("takenByHead", new Phrase("Traps that take it", "适用陷阱")),

            // Settings.
            ("sounds", new Phrase("Catch sounds", "捕获声音")),
            ("soundsNote", new Phrase("The sound a trap plays while it holds a catch. Chime once plays it for 3 seconds, then stops.", "陷阱捕获猎物后发出的声音。「只响一次」会播放 3 秒后停止。")),
            ("sCage", SoundCage),
            ("sNet", SoundNet),
            ("sOther", SoundOther),
            ("mNormal", ModeNormal),
            ("mOnce", ModeOnce),
            ("mMuted", ModeMuted),
            ("quietTraps", SoundsElsewhere),
            ("keys", new Phrase("Keys", "按键")),
            ("keyCheck", new Phrase("Check traps", "巡查陷阱")),
            ("keyCheckNote", new Phrase("Collects every catch, then baits every empty trap from its bait preset.", "拾取所有猎物，再按诱饵预设为空陷阱布饵。")),
            ("keyWindow", new Phrase("Open Trap Hub", "打开 Trap Hub")),
            ("keyWindowNote", new Phrase("Change the keys in the mod config: PanelKey, PanelKeyShift and CheckKey.", "在模组配置中修改按键：PanelKey、PanelKeyShift 和 CheckKey。")),
            ("keyOff", new Phrase("Off", "未设置")),
            ("footWindow", new Phrase("this window", "此窗口")),
            ("keyNone", new Phrase("No key is set. Use the trap button on the left of the screen.", "未设置按键。请使用屏幕左侧的陷阱按钮。")),
            ("presetFile", new Phrase("Presets and allowed bait are kept in BepInEx/config/trap-hub.json, shared by every save.", "预设和允许的诱饵保存在 BepInEx/config/trap-hub.json，所有存档共用。")),
            ("escClose", new Phrase("Esc to close", "Esc 关闭")),

            // On-screen hints.
            ("tip", new Phrase("Your traps: catches, bait and wear", "你的陷阱：猎物、诱饵和耐久")),
            ("hEmpty", new Phrase("empty, will use", "空，将使用")),
            ("hNoBait", new Phrase("empty, no bait left", "空，没有可用诱饵")),
            ("hWornOut", new Phrase("worn out, repair or replace", "已损坏，请修理或更换")),
            ("hFull", new Phrase("full, collect to restart", "已满，拾取后继续")),
            ("hLeft", new Phrase("{0} left", "剩 {0} 次")),
            ("hStored", new Phrase("Stored catch", "已储存的猎物")),
            ("hNextCheck", new Phrase("Next check:", "下次巡查：")),
            ("hPrey", new Phrase("{0} prey", "{0} 个猎物")),
            ("hToBait", new Phrase("{0} to bait", "{0} 个待布饵")),
            ("hWorn", new Phrase("{0} about to break", "{0} 个即将损坏")),
            ("hCollect", new Phrase("Collect {0}", "拾取{0}")),
            ("hBaitWith", new Phrase("Bait with {0}", "用{0}布饵")),
            ("hRebaitOn", new Phrase("RE-BAIT IS ON", "布饵已开启")),
            ("hRefill", new Phrase("Refill traps you empty", "为拾取后的陷阱补饵")),
            ("hRefillWith", new Phrase("refill with", "补饵：")),
            ("hFoot", new Phrase("{0} traps on {1} floors, starting with this floor", "{1} 个楼层的 {0} 个陷阱，从本层开始")),
            ("hFootOneFloor", new Phrase("{0} traps on 1 floor", "1 个楼层的 {0} 个陷阱")),
            ("hFootOne", new Phrase("1 trap", "1 个陷阱")),
            ("hIdle", new Phrase("Nothing to check: every trap is armed and baited.", "无需巡查：所有陷阱都已布置并有诱饵。")),
            ("hSkipBreaks", new Phrase("{0} in {1} breaks on its next catch, so it is emptied but not re-baited.", "{1}的{0}下次捕获就会损坏，只拾取不补饵。")),
            ("hSkipNoBait", new Phrase("{0} in {1} has no bait left, so it is skipped.", "{1}的{0}没有可用诱饵，将被跳过。")),
            ("hSkipMore", new Phrase("{0} more skipped.", "另有 {0} 个被跳过。")),
            ("hRebaitAll", new Phrase("Re-bait traps", "陷阱补饵")),
            ("hFillFoot", new Phrase("Traps getting bait now: {0}. Catches stay in the traps.", "现在布饵的陷阱：{0} 个。猎物留在陷阱里。")),
            ("hFillIdle", new Phrase("Nothing to re-bait: every trap that takes bait has some.", "无需补饵：所有能放诱饵的陷阱都已有诱饵。")),
            ("hFillNone", new Phrase("Traps with no bait left to use: {0}.", "没有可用诱饵的陷阱：{0} 个。")),
        };
    }
}
