/*
 * Serializable data shapes: a status code and message for responses, food-log and forgot-password
 * parameters that inherit BaseParam's identity fields, and an email and phone pair.
 */
using System;
using UnityEngine;

namespace AlreDex.Model
{
    [Serializable]
    public class BaseResponse
    {
        public int statusCode;
        public string statusMessage;
    }

    [Serializable]
    public class FoodLogParam : BaseParam
    {
        public int foodLogId;
    }

    [Serializable]
    public class ForgetPasswordParam : BaseParam
    {
        public string account;
        public string email;
        public string lang;
    }

    [Serializable]
    public class ContactInformation
    {
        public string email;
        public string phone;
    }
}
