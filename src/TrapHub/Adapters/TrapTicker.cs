using UnityEngine;

namespace TrapHub.Adapters;

/// <summary>The behaviour that gives the session its turn every frame, and stops Once sounds on
/// time. A failure goes to the log and never out of Update.</summary>
internal sealed class TrapTicker : MonoBehaviour
{
    public static TrapSession? Session;
    public static Action<string>? Log;

    private void Update()
    {
        try
        {
            Session?.Turn(Time.time);
            SoundGate.Tick(Time.time);
        }
        catch (Exception ex)
        {
            Log?.Invoke("frame failed: " + ex);
        }
    }
}
