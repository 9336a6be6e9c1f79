using UnityEngine;
using System;

// 更新数据结构类定义
namespace ABFactory
{
    /// <summary>
    /// One record per asset bundle; Revision, Hash and IsChanged are compared between releases to
    /// decide whether the bundle must be downloaded again.
    /// </summary>
    [Serializable]
    public class ABFactoryData
    {
        /// <summary>
        /// ab 名
        /// </summary>
        public string AssetBundle { get; set; }
        /// <summary>
        /// 修订号
        /// </summary>
        public int Revision { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// md5 校验码
        /// </summary>
        public string Hash { get; set; }
        /// <summary>
        /// 是否发生改变
        /// </summary>
        public bool IsChanged { get; set; }
        /// <summary>
        /// 是否压缩
        /// </summary>
        public bool IsZip { get; set; }

    }
}
