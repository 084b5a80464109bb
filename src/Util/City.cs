using System;

namespace Hidpanel.Util
{
    /// <summary>
    /// 城市实体类
    /// </summary>
    public class City
    {
        private String _code;
        /// <summary>
        /// 城市编码
        /// </summary>
        public string Code { get => _code; set => _code = value; }

        private String _name;
        /// <summary>
        /// 城市名称
        /// </summary>
        public string Name { get => _name; set => _name = value; }
    }
}
