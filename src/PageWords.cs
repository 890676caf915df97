using System.Linq;
using ExiledToolkit.Kit;
using ExiledToolkit.Web;

namespace TrapHub.Core;

/// <summary>The control page's words, from <see cref="Texts.Page"/>: one script for English and one
/// for Chinese, built once. <c>__sltraphubWords</c> is the global the page reads; its keys are the
/// ids from <see cref="Texts"/>.</summary>
public static class PageWords
{
    /// <summary>
    /// Built once at type initialization, so Script only chooses between the two.
    /// </summary>
    private static readonly string English = Statement(false);
    private static readonly string Chinese = Statement(true);

    public static string Script(bool isChinese) => isChinese ? Chinese : English;

    /// <summary>
    /// Each id and word goes through JsText.Literal before joining into the object.
    /// </summary>
    private static string Statement(bool isChinese) =>
        "window.__sltraphubWords={" +
        string.Join(",", Texts.Page.Select(word => JsText.Literal(word.Name) + ":" + JsText.Literal(word.Text.Pick(isChinese)))) +
        "};";
}
