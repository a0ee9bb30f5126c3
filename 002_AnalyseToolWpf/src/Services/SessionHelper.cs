/*
 * Creates one shared Session when the class is first used. It is configured with the application's
 * id and version and a logger that forwards info, warnings and errors to the App log under a
 * Session category.
 */
using AnalyseToolWpf.Logging;
using SessionManager;
using System;
using System.Security.Cryptography;

namespace AnalyseToolWpf.Services
{
    public static class SessionHelper
    {
        public static Session GetSession { get; } = new(new SessionOptions()
        {
            BaseUrl = "https://www.sessionhost.example/SessionManager",
            AppId = ApplicationHelper.AppId,
            Version = ApplicationHelper.Version,
            Logger = new DelegatingLogger(
                    info: msg => LogManager.For("App").Info("Session",msg),
                    warn: msg => LogManager.For("App").Warn("Session",msg),
                    error: (msg, ex) => LogManager.For("App").Error("Session",msg, ex)
                )

        });
    }
}
