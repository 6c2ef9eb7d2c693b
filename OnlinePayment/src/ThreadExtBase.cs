using InteropTools;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace OnlinePayment
{
    public class ThreadExtBase : IDisposable
    {
        /// <summary>
        /// A single dedicated worker thread runs queued actions one at a time, in the order they
        /// were added.
        /// </summary>
        private readonly Thread _thread;
        private readonly BlockingCollection<Action> _taskQueue = new BlockingCollection<Action>();
        private bool _isRunning;
        private Logger _logConfig;

        public ThreadExtBase()
        {
            _isRunning = true;
            
            // configurando o log.
            StartLog();

            // As a background thread it does not keep the process alive, and any queued actions
            // are dropped at exit.
            _thread = new Thread(ThreadLoop)
            {
                IsBackground = true
            };
            _thread.Start();
        }

        /// <summary>
        /// Take throws InvalidOperationException once the queue is completed and empty, which is
        /// logged. The loop ends once the queue is completed and every queued action has run. Any
        /// other exception is logged and rethrown, which ends the thread.
        /// </summary>
        private void ThreadLoop()
        {
            while (!_taskQueue.IsCompleted)
            {
                try
                {
                    var task = _taskQueue.Take();
                    task();
                }
                catch (InvalidOperationException e)
                {
                    _logConfig.Error("ThreadLoop - Except - " + e.Message);
                }
                catch (Exception e)
                {
                    _logConfig.Error("ThreadLoop - Except - " + e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Action failures are logged and the task completes with false instead of faulting.
        /// </summary>
        public Task ExecuteAsync(Action action)
        {
            var taskCompletion = new TaskCompletionSource<bool>();
            if (_isRunning)
            {
                // Add throws if CompleteAdding has already run between the _isRunning check and
                // this call.
                _taskQueue.Add(() =>
                {
                    try
                    {
                        action();
                        taskCompletion.SetResult(true);
                    }
                    catch (Exception e)
                    {
                        _logConfig.Error("ExecuteAsync - Except - " + e.Message);
                        taskCompletion.SetResult(false);
                    }
                });
            }
            else
            {
                throw new InvalidOperationException("Thread já foi finalizada.");
            }
            return taskCompletion.Task;
        }

        public void ExecuteSync(Action action)
        {
            // Blocks the caller until the action has run. Calling it from inside a queued action
            // deadlocks, because the only worker is the one waiting.
            Task.WaitAll(ExecuteAsync(action));
        }

        /// <summary>
        /// Stops intake and waits for the worker to drain the actions already queued before
        /// disposing the queue.
        /// </summary>
        public void Dispose()
        {
            _logConfig.Debug("Thread Dispose");
            _isRunning = false;
            _taskQueue.CompleteAdding();
            _thread.Join();
            _taskQueue.Dispose();
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Configure the log to necessities of this application.
        /// To your personal use, just copy in the config file: NLOG.config
        /// </summary>
        private void StartLog()
        {
            // Paths are relative to the current working directory. The code setup below applies
            // only when no NLog.config exists, and it replaces the global NLog configuration for
            // the whole process.
            if (!System.IO.Directory.Exists("logs"))
            {
                System.IO.Directory.CreateDirectory("logs");
            }
            if (!System.IO.File.Exists("NLog.config"))
            {
                var config = new NLog.Config.LoggingConfiguration();
                var logfile = new NLog.Targets.FileTarget("logfileThread") { FileName = "logs/OnlinePayment_Thread.log" };
                config.AddRule(LogLevel.Trace, LogLevel.Fatal, logfile);
                NLog.LogManager.Configuration = config;
            }
            _logConfig = LogManager.GetCurrentClassLogger();

        }
    }
}
