using TrapHub.Core;

namespace TrapHub.Adapters;

/// <summary>The preset book in its file. A missing file is made from the first preset; each edit
/// reads the file first, so hand edits count, and then writes it.</summary>
internal sealed class PresetFileOnDisk(string path, Action<string> log)
{
    private PresetBook? _book;

    /// <summary>The book as last read or edited; the file is read, or made, on the first call. A
    /// file that can't be read is left as it is, and the first preset stands in for it.</summary>
    public PresetBook Book(bool isChinese) => _book ??= Load(isChinese) ?? PresetBook.First(Texts.FirstPresetName.Pick(isChinese));

    /// <summary>Reads the file, makes the edit and writes the file. The answer is what to tell the
    /// player: the edit's message, NotRead when nothing changed, or NotSaved after the message when
    /// the change lasts only until the game closes.</summary>
    public string Edit(Func<PresetBook, BookEdit> edit, bool isChinese)
    {
        if (Load(isChinese) is not { } book)
            return Texts.NotRead.Pick(isChinese);
        var done = edit(book);
        _book = done.Book;
        return Write(done.Book) ? done.Message : done.Message + " " + Texts.NotSaved.Pick(isChinese);
    }

    /// <summary>The book in the file, made from the first preset where there is none; null when the
    /// file can't be read.</summary>
    private PresetBook? Load(bool isChinese)
    {
        try
        {
            if (!File.Exists(path))
            {
                var first = PresetBook.First(Texts.FirstPresetName.Pick(isChinese));
                Write(first);
                return first;
            }
            if (PresetJson.ReadBook(File.ReadAllText(path)) is { } book)
                return book;
            log($"{path} is not a preset book");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            log($"could not read {path}: {ex.Message}");
        }
        return null;
    }

    private bool Write(PresetBook book)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            File.WriteAllText(path, PresetJson.WriteBook(book));
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            log($"could not write {path}: {ex.Message}");
            return false;
        }
    }
}
