/*
 * Holds one copy of the game's version numbers for the whole run, read from a JSON text asset
 * named version under Resources. The Instance getter builds a hidden GameObject that survives
 * scene loads, and attaching the component runs Awake. Awake loads the version, writes it as
 * indented JSON to version.json in the persistent data folder, and logs the full display string. A
 * second copy that wakes up while an instance exists destroys itself, so Current is read from one
 * object only.
 */
using System;
using System.IO;
using UnityEngine;

namespace Idle.Manager
{
    /// <summary>
    /// 全局版本信息管理器。
    /// 版本信息从 Resources/version 读取。
    /// 游戏启动后本类单例常驻，持久化当前版本信息到 version.json 文件。
    ///
    /// ── 版本显示规范 ──
    ///
    /// 玩家对话框：
    ///   PlayerDisplay          → "v1.3.0"
    ///   PlayerWithBuildDisplay → "v1.3.0 build 35"
    ///
    /// 单页面（设置、关于）：
    ///   FullDisplay → "v1.3.0 Build 35 (yyyyMMdd)"
    /// </summary>
    public class VersionManager : MonoBehaviour
    {
        private static VersionManager _instance;
        public static VersionManager Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed instance as missing, so a
                // new one is built in that case.
                if (_instance == null)
                {
                    var go = new GameObject("[VersionManager]");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    // AddComponent runs Awake before it returns; Awake finds _instance still null,
                    // claims it and loads Current, and this line then stores the same object
                    // again.
                    _instance = go.AddComponent<VersionManager>();
                }
                return _instance;
            }
        }

        /// <summary>当前版本信息</summary>
        public VersionInfo Current { get; private set; }

        private void Awake()
        {
            // A scene-placed copy that wakes after the singleton exists removes its whole
            // GameObject and skips loading.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);

            Current = LoadVersion();

            // 持久化到本地文件
            try
            {
                // The file is overwritten at every startup, and an IO failure is only logged so
                // startup carries on.
                File.WriteAllText(
                    Path.Combine(Application.persistentDataPath, "version.json"),
                    JsonUtility.ToJson(Current, true));
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[VersionManager] {ex.Message}");
            }

            Debug.Log($"[VersionManager] {Current.FullDisplay}");
        }

        private static VersionInfo LoadVersion()
        {
            var asset = Resources.Load<TextAsset>("version");
            if (asset != null)
            {
                var json = asset.text;
                var info = JsonUtility.FromJson<VersionInfo>(json);
                // A missing asset or a null parse result falls through to the default, which shows
                // as "v1.0.0 Build 0" followed by today's date in yyyyMMdd form.
                if (info != null) return info;
            }

            // 兜底
            return new VersionInfo
            {
                major = 1, minor = 0, patch = 0, build = 0,
                buildDate = DateTime.Now.ToString("yyyyMMdd")
            };
        }

        // ── 版本信息结构 ──

        [Serializable]
        public class VersionInfo
        {
            /// <summary>
            /// These are public fields because JsonUtility reads and writes fields, not properties,
            /// so the display strings below never appear in version.json.
            /// </summary>
            public int major;
            public int minor;
            public int patch;
            public int build;
            public string buildDate;

            /// <summary>玩家对话框展示："v1.3.0"</summary>
            public string PlayerDisplay => $"v{major}.{minor}.{patch}";

            /// <summary>玩家对话框带 build："v1.3.0 build 35"</summary>
            public string PlayerWithBuildDisplay => $"v{major}.{minor}.{patch} build {build}";

            /// <summary>完整展示："v1.3.0 Build 35 (yyyyMMdd)"</summary>
            public string FullDisplay => $"v{major}.{minor}.{patch} Build {build} ({buildDate})";
        }
    }
}
