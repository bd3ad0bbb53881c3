/*
 * Base for request parameter objects: field initializers read the product code and the current
 * user's service account, uid and token each time an instance is created.
 */
using System;
using AlreDex.Utils;
using UnityEngine;

namespace AlreDex.Model
{
    [Serializable]
    public class BaseParam
    {
        public byte[] binaryData;
        /// <summary>
        /// Falls back to an empty product code when no configuration is loaded yet.
        /// </summary>
        public string productCode =
            (SystemConfigManager.I.currentConfiguration != null ?
            SystemConfigManager.I.currentConfiguration.productCode :
            string.Empty
            );
        public string serviceAccount = User.I.serviceAccount;
        public string uid = User.I.uid;
        public string tokenId = User.I.tokenId;
    }
}
