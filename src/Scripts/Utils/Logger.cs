/*
 * Sends log messages to Unity's console. Error level goes to LogError, Debug and Info both go to
 * plain Log, and exceptions go to LogException.
 */
using System;
using UnityEngine;

namespace AlreDex
{
    public enum LogLevel
    {
        Debug,
        Info,
        Error
    }

    public static class Logger
    {
        public static void Log(string msg, LogLevel level = LogLevel.Debug)
        {
            if (level == LogLevel.Error)
            {
                UnityEngine.Debug.LogError(msg);
            }
            else
            {
                UnityEngine.Debug.Log(msg);
            }
        }

        public static void Log(Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }
}
