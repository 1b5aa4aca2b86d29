using System;

namespace Sellaro.Common
{
    [Serializable]
    public class CashDrawer
    {
        /// <summary>
        /// The drawer's number on its driver, 0 to 7.
        /// </summary>
        public byte ID { get; set; }
        public string Name { get; set; }
    }
}
