/*
 * Sorts a bait into a kind by which of four fixed prefixes its effect text starts with. The match
 * is exact and ordinal, after leading whitespace is trimmed. Null, empty or unmatched text gives
 * Other.
 */
using System;

namespace TrapHub.Core;

public static class BaitKinds
{
    public static BaitKind FromEffect(string? effect)
    {
        // Null becomes empty text, which matches no prefix and falls through to Other.
        string text = effect?.TrimStart() ?? "";
        if (text.StartsWith("广谱诱饵", StringComparison.Ordinal))
        {
            return BaitKind.Universal;
        }

        if (text.StartsWith("偏好诱饵", StringComparison.Ordinal))
        {
            return BaitKind.Preference;
        }

        if (text.StartsWith("专精诱饵", StringComparison.Ordinal))
        {
            return BaitKind.Specialized;
        }

        if (text.StartsWith("均衡诱饵", StringComparison.Ordinal))
        {
            return BaitKind.Balanced;
        }

        return BaitKind.Other;
    }
}

/// <summary>A bait's kind, from the lead of its effect text.</summary>
public enum BaitKind { Universal, Preference, Specialized, Balanced, Other }
