/*
 * Entry point: loads the configuration, then either shows MainForm or, for the unregister switch,
 * runs the server unregistration without a message loop and returns that exit code. When
 * ConfigEntry.Load fails, nothing is shown and 0 is returned.
 */
using System;
using System.Windows.Forms;

static class Program
{
    // handling mode
    public enum ModeTypes
    {
        // idle mode
        None,
        // about activation 
        Regist,
        // unactivation
        Unregist
    };

    // command parameter
    private const string RegistModeCommmand = "/r";
    private const string UnregistModeCommand = "/u";


    [STAThread]
    static int Main()
    {
        int exitCode = 0;

        Application.EnableVisualStyles();
        // Both calls must come before any window is created, which is why they precede building
        // MainForm.
        Application.SetCompatibleTextRenderingDefault(false);

        ConfigEntry config = new ConfigEntry();
        if (config.Load())
        {
            // mode judgement
            ModeTypes mode = ModeTypes.None;
            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the program path. Only the first argument is checked, by exact
            // case-sensitive match, so "/R" or any other text leaves the mode at None.
            if (args.Length <= 1)
            {
                mode = ModeTypes.None;
            }
            else if (args.Length > 1)
            {
                if (args[1] == RegistModeCommmand)
                {
                    mode = ModeTypes.Regist;
                }
                else if (args[1] == UnregistModeCommand)
                {
                    mode = ModeTypes.Unregist;
                }
            }

            var mainForm = new MainForm(config, mode);

            // Trayから呼ばれる登録解除時
            if (mode == ModeTypes.Unregist)
            {
                mainForm.TryServerUnregist();
                exitCode = mainForm.ReturnExitCode;
            }
            else
            {
                Application.Run(mainForm);
            }

            mainForm.Dispose();
            mainForm = null;

        }
        return exitCode;
    }    
}
