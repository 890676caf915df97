using HarmonyLib;
using UnityEngine;

namespace TrapHub.Core
{
	public abstract record TrapRead
	{
		/// <summary>
		/// Private constructor keeps the three nested records as the only cases.
		/// </summary>
		private TrapRead() { }

		public sealed record NotReady(string Reason, bool IsStillLoading = false) : TrapRead;
		public sealed record NoGame : TrapRead;
		public sealed record Ready(TrapWorld World) : TrapRead;
	}
}
