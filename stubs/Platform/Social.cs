// Stand-in for Game Center sign-in (UnityEngine.Social) and the remote config server (UnityEngine.RemoteSettings):
// sign-in always fails; remote settings answer each key's default unless a test has set a value.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class LocalUser
    {
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
    }

    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            callback?.Invoke(false);
        public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        // 只有测试自己的调用会设值
        public static readonly Dictionary<string, object> TestValues = new Dictionary<string, object>();

        public static void ForceUpdate() => Updated?.Invoke();

        public static int GetInt(string key, int defaultValue) =>
            TestValues.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static bool GetBool(string key, bool defaultValue) =>
            TestValues.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
    }
}
