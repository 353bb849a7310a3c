/*
 * Thin static wrapper over log4net. SetConfig loads log4net.config from the program directory and
 * watches it so edits apply without a restart, and it has to run before Info or Error write
 * anything. Info and Error each look up the logger for the given type and write one entry.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;

namespace CymeTia.Helper
{
    /// <summary>
    /// 日志帮助类（log4net，配置文件 log4net.config 在程序目录）
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 读取程序目录下的 log4net.config
        /// </summary>
        public static void SetConfig()
        {
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
        }

        public static void Info(Type t, string msg)
        {
            LogManager.GetLogger(t).Info(msg);
        }

        public static void Error(Type t, string msg, Exception ex)
        {
            LogManager.GetLogger(t).Error(msg, ex);
        }
    }
}
