/*
 * Applies an allow or block command to a preset book, and builds the matching message, counting
 * each item id once.
 */
using System.Linq;

namespace TrapHub.Core;

public static class BookEdits
{
    public static BookEdit Allow(PresetBook book, PageCommand.Allow allow, bool isChinese)
    {
        int count = allow.ItemIds.Distinct().Count();
        string message = (allow.IsAllowed ? Texts.AllowedCount : Texts.BlockedCount).Say(isChinese, count);
        return new BookEdit(book.Allow(allow.ItemIds, allow.IsAllowed), message);
    }
}
