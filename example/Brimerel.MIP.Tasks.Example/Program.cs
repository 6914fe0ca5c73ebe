/*
 * Shows the platform's shared components working together: it points log4net at a file in a temp
 * folder, writes through Log, publishes an event, sets the thread's principal to a platform user
 * and checks that user's rights, loads a stored user, and round-trips a user through MemCache.
 * log4net must be configured before the first Log.Write, and shut down before mip.log is read back
 * at the end.
 */
namespace Brimerel.MIP.Tasks.Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using Brimerel.MIP.Platform.Common;
    using Brimerel.MIP.Platform.Domain;
    using Brimerel.MIP.Platform.FileStorage;
    using Brimerel.MIP.Platform.SharedComponents;
    using Brimerel.MIP.Platform.SharedComponents.Cache;
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Layout;

    public class Program
    {
        private class SettingsSaved : IEventPublisherEvent
        {
            public string Name { get; set; }
        }

        private class EntityCopier : IEntityCopier
        {
            public Entity Copy(Entity entity)
            {
                return entity.Copy(false);
            }
        }

        public static void Main()
        {
            // The host's part: where the log goes and how log4net writes there.
            var logPath = Path.Combine(Path.GetTempPath(), "mip-example-logs");
            // Log.GetLogPath returns this property, as LogTests expect, and that is how the end of
            // Main finds mip.log.
            GlobalContext.Properties["LogPath"] = logPath;
            var file = new FileAppender
            {
                File = Path.Combine(logPath, "mip.log"),
                AppendToFile = false,
                Layout = new PatternLayout("%level %logger - %message%newline")
            };
            file.ActivateOptions();
            // Configures the repository of Log's assembly, so the loggers that Log writes to use
            // this appender.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Log).Assembly), file);

            var log = new Log();
            // The levels are flags, and LogTests expect one log4net entry per set level, so this
            // call yields two entries.
            log.Write(LogLevel.Info | LogLevel.Warning, "Example started");
            // LogTests expect NoIO to go to the logger named Instrument, at INFO level.
            log.Write(LogLevel.NoIO, "Instrument reading 42");

            IEventPublisher publisher = new EventPublisher();
            // Subscribe before publishing: EventPublisherTests show that an event published before
            // a subscription is not delivered to it later.
            publisher.GetEvent<SettingsSaved>().Subscribe(e => Console.WriteLine("Event received: " + e.Name));
            publisher.Publish(new SettingsSaved { Name = "instrument.json" });

            var user = new User { Name = "operator", Rights = new List<Activity> { Activity.ReadSettings } };
            Thread.CurrentPrincipal = new PlatformPrincipal(new PlatformIdentity(user));
            IAuthorization authorization = new MIPAuthorization();
            // The user holds only ReadSettings, so the Any check prints True and the All check
            // prints False.
            Console.WriteLine("Rights for any of ReadSettings, WriteSettings: " + authorization.HasRightsForAny(Activity.ReadSettings, Activity.WriteSettings));
            Console.WriteLine("Rights for all of ReadSettings, WriteSettings: " + authorization.HasRightsForAll(Activity.ReadSettings, Activity.WriteSettings));

            // Returns the User carried by the PlatformPrincipal set above, per
            // MIPAuthorizationTests.
            Console.WriteLine("Service's current user: " + new MIPAuthorizationForService().GetCurrentUser().Name);
            // Reads Users/<id>.json under the application's base directory; with throwIfMissing
            // true, an absent file throws.
            var stored = Repository.Instance.GetUser("S-1-5-21-1004", true);
            Console.WriteLine("Stored user S-1-5-21-1004: " + stored.Name + ", rights " + string.Join(", ", stored.GetAllRights()));

            // CacheTests show the copier being called for an Entity on both Set and Get, so the
            // check below prints that the result is a copy.
            ICacheProvider cache = new MemCache(new EntityCopier());
            cache.Set("operator", user);
            cache.Get("operator", out User cached);
            Console.WriteLine("Cached: " + cached.Name + (ReferenceEquals(cached, user) ? ", the same object" : ", a copy"));
            cache.ClearAll();
            Console.WriteLine("Cached after ClearAll: " + cache.HasKey("operator"));

            // Shutting log4net down closes the file appender, which writes its pending output to
            // mip.log before the file is read.
            LogManager.Shutdown();
            Console.WriteLine("Log path: " + log.GetLogPath());
            foreach (var line in File.ReadAllLines(Path.Combine(log.GetLogPath(), "mip.log")))
            {
                Console.WriteLine("  " + line);
            }
        }
    }
}
