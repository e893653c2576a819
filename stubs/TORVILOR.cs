// Stand-in for the maker's TORVILOR settings library (scriptable object readers); not its code.
using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Gives the asset named by TReader.Path, read once through Resources.
    /// </summary>
    public interface IScriptableObjectReader<TReader, TAsset>
        where TReader : IScriptableObjectReader<TReader, TAsset>
        where TAsset : UnityEngine.ScriptableObject
    {
        static abstract string Path { get; }

        private static TAsset m_Asset;

        static TAsset ScriptableObject
        {
            get
            {
                if (m_Asset == null)
                {
                    m_Asset = Resources.Load<TAsset>(TReader.Path);
                }
                return m_Asset;
            }
        }
    }

    public class SettingReader : IScriptableObjectReader<SettingReader, SettingAsset>
    {
        public static string Path => "SettingAsset";
    }

    public class SettingAsset : UnityEngine.ScriptableObject
    {
        public SystemLanguage Language;
    }
}
