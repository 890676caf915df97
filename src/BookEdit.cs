/*
 * Pairs an edited preset book with the message that reports the edit.
 */
namespace TrapHub.Core;

public sealed record BookEdit(PresetBook Book, string Message);
