/*
 * Starts the casting process. WPF startup loads language resources, then checks the command line
 * and shuts down unless the process was launched with "MainWindow", an IPC port and a start time.
 * When those arguments are present, it installs global exception logging and stores the port and
 * start time in static fields. It then initializes screen info, calls
 * AppUtil.ForceKillCastProcess, connects the local IPC socket client to that port, and installs a
 * mouse hook that Application_Exit removes. The class also holds process-wide static state (ports,
 * phone screen size, casting flags) that other code reads and writes, and exposes the running
 * instance through CurrentApp.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ObreRen;
using ObreRen.Constant.UI;
using ObreRen.Utils;
using ObreRen.Constant;
using System.Windows.Interop;
using System.Net.NetworkInformation;
using System.Drawing.Printing;
using System.Net.Sockets;



namespace VelroRen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const bool ADMIN_MODE = false;

        public static string P2P_LOCAL_IP = "";
        public static string P2P_REMOTE_IP = "";
        public const bool AUDIO_ISOLATE = true;
        public static int SDK_PORT = 9452;
        public static int IPC_PORT = 0;
        public static short PORT_VIDEO = 0;
        public static short PORT_AUDIO = 0;


        /// <summary>
        /// Default phone screen size in portrait pixels: 2400 high by 1080 wide.
        /// </summary>
        public static  int TP_HEIGHT = 2400;
        public static int TP_WIDTH = 1080;
        public static Dictionary<int, int> TP_HEIGHT_DICT = new Dictionary<int, int>();
        public static Dictionary<int, int> TP_WIDTH_DICT = new Dictionary<int, int>();

        public const int PHONE_WINDOW_SPACING = 356;
        public static bool SHOW_NAV_BOTTOM = true;
        /// <summary>
        /// 键盘锁定解锁状态（0：解锁状态，1：锁定状态），TECNO手机才生效
        /// </summary>
        public static int isDisplayLock = 1;

        public static bool isShowingScreenHint = false;

        public static bool isOpenAp = false;

        public static bool isShortcutSeting = false;
        public static double PopWidth = 52;

        public static string ShortcutKeyability = "com.meldaria.mouse_button";

        public static TccpLibConstant.SCREEN_ORIENTATION SCREEN_ORIENTATION = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_PORTRAIT;

        /// <summary>
        /// Holds the launch time only until startup replaces it with the start-time argument.
        /// </summary>
        public static string APP_START_TIME = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");

        public static nint MAIN_CASTING_INTPTR = 0;
        public static bool IS_CASTING = false;
        public static KeyValuePair<int, bool> HORIZONTAL_FULL_SCREEN_ORIGIN_TOP_MOST_VALUE = default;
        private const bool DEBUG = false;
        //用来在屏幕自适应错误的情况下，对投屏界面做些补偿措施
        public static Dictionary<int, PhoneWindowConstant.PHONE_WINDOW_INDEX> CurrentCastingPhoneWindows = new Dictionary<int, PhoneWindowConstant.PHONE_WINDOW_INDEX>();

        public static ulong ctx = 0;
        /// <summary>
        /// Returns the current counter and then increments it: the first call gives 0, the next 1,
        /// and so on.
        /// </summary>
        public static ulong GetCtx()
        {

            return ctx++;
        }

        public static string UserName = "";

        public VelroRen.Utils.LanguageManager LanguageManager { get; set; } = new VelroRen.Utils.LanguageManager();

        public ExpandScreen ExpandScreen { get; set; } = new ExpandScreen();

        public static App CurrentApp { get; set; }

        public static int connectType;

       
        public static Point MainWindowPoint = new Point(0, 0);

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Log.D("cast Application_Startup");
            // Set first so anything reaching App.CurrentApp during the rest of startup, such as
            // LanguageManager lookups, finds this instance.
            CurrentApp = this;

            string sysLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;

            //初始化语言
            VelroRen.Utils.ResxLanguageConfigHelper.Init(sysLanguage);

            LanguageManager.InitSystemLanguage(sysLanguage);

            System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);

            // Without the port and start time after MainWindow there is no controller to connect to.
            bool isFirstInstance = e?.Args?.Length >= 3;
            // Traced: ["MainWindow","9452","t"] has length 3 and a matching first argument, so it
            // stays true; ["Other","1","2"] turns false; null or fewer than three arguments were
            // already false.
            if (e != null)
            {
                if (e.Args != null && e.Args.Length != 0)
                {
                    if (!"MainWindow".Equals(e.Args[0]))
                    {
                        isFirstInstance = false;
                    }
                }
            }
            if (!isFirstInstance)
            {
                Log.E("cast startup kill Process 2");
                // Returning right after Shutdown keeps an unwanted instance from installing
                // handlers, connecting over IPC or hooking the mouse.
                Application.Current.Shutdown();
                return;
            }

            // Crash logging is registered only after the argument check, so an instance that exits
            // early never installs it.
            RegisterExceptionCatcher();

            string[] args = e.Args;
            // args[1] must parse as an integer port; args[2] is kept as-is as the start-time
            // string.
            IPC_PORT = Int32.Parse(args[1]);
            APP_START_TIME = args[2];

            ScreenHelper.Init();

            AppUtil.ForceKillCastProcess();
            VelroRen.Module.IPC.LocalSocketClientHelper.Instance.Connect(IPC_PORT);

            VelroRen.Utils.MouseHook.Instance.SetHook();
        }

        /// <summary>
        /// 注册一些异常处理代码，以防止程序crash
        /// </summary>
        private void RegisterExceptionCatcher()
        {
            // 在 UI 线程上发生未经处理的异常时调用的事件
            Application.Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
            // 应用程序域内未处理异常的全局处理程序
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // 类似于 AppDomain.UnhandledException 事件，但用于任务
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        // 当应用程序域内发生未经处理的异常时进行跟踪
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event only records the exception and cannot stop the process from terminating.
            Log.ETag("Crash", "CurrentDomain 发生了一个未捕获的异常: {0}", e.ExceptionObject);
        }

        // 当任务没有被观察到任何异常时进行跟踪
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Log.ETag("Crash", "TaskScheduler 发生了一个未捕获的异常: {0}", e.Exception);
            // Marking the exception observed stops the runtime from escalating it as unhandled.
            e.SetObserved();
        }

       
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.ETag("Crash", "发生了一个未捕获的异常: {0}", e.Exception);
            // Setting Handled keeps the dispatcher running after the log, so a UI-thread exception
            // does not end the app.
            e.Handled = true;
        }


        private void Instance_OnDragEventCallback(VelroRen.Module.TCCP.Models.Local.DragEventModel model, string packageName)
        {

        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Releases the mouse hook that the last step of Application_Startup installed.
            VelroRen.Utils.MouseHook.Instance.UnHook();
        }

        /// <summary>
        /// Fills the remote peer address and SDK port statics directly instead of taking them from
        /// arguments.
        /// </summary>
        private void DebugTest()
        {
            ScreenHelper.Init();

            P2P_REMOTE_IP = "192.168.137.202";
            SDK_PORT = 9452;
        }
    }
}
