using System;
using System.Collections.Generic;
namespace Fenrivel.AssetOnServer
{
    /// <summary>
    /// Asset Information.
    /// 
    /// How to define Asset using JSON files.
    /// 
    /// {
    ///  "fileName" : {
    ///     "fn"    : "fileName",        // fileName
    ///     "bn"    : "buildName",       // build name
    ///     "fsize" : 1024               // logical file size in bytes
    ///   }
    /// }
    /// 
    /// </summary>
    public class AssetInfo
    {
        /// <summary>
        /// The access timestamp starts at DateTime.MinValue, so assets never requested are evicted
        /// first.
        /// </summary>
        public AssetInfo(string fileName, string buildName, long logicalFileSizeInBytes)
        {
            m_fileName = fileName;
            m_buildName = buildName;
            m_logicalFileSizeInBytes = logicalFileSizeInBytes;
            m_accessTimeStamp = DateTime.MinValue;
        }

        public string m_fileName { get; private set; }

        public string m_buildName { get; private set; }



        /// <summary>
        /// The expected byte size; a local file counts as valid only when its length equals this
        /// exactly.
        /// </summary>
        public long m_logicalFileSizeInBytes { get; private set; }
        
        /// <summary>
        /// Last Access Timestamp.
        /// This variable changes when call AssetOnServerManager's GetAsset.
        /// 
        /// THIS VALUE IS DATETIMR.MINVALUE since when just let AssetOnServerManager open a fileMapping
        /// </summary>
        public DateTime m_accessTimeStamp;

        public static Dictionary<string, object> WriteJsonDict(AssetInfo ai)
        {
            return new Dictionary<string, object>
            {
                {"fn", ai.m_fileName},
                {"bn", ai.m_buildName},
                {"fsize", ai.m_logicalFileSizeInBytes}
            };
        }

        /// <summary>
        /// Missing keys give null names and size 0. "fsize" goes through Convert.ToInt64 because
        /// JSON numbers may be parsed as int, long or double.
        /// </summary>
        public static AssetInfo ReadJsonDict(Dictionary<string, object> jsonDict)
        {
            string fileName = jsonDict.ContainsKey("fn") ? jsonDict["fn"].ToString() : null;
            string bundleName = jsonDict.ContainsKey("bn") ? jsonDict["bn"].ToString() : null;
            long fileSize = jsonDict.ContainsKey("fsize") ? Convert.ToInt64(jsonDict["fsize"]) : 0;
            return new AssetInfo(fileName, bundleName, fileSize);
        }
    }


}
