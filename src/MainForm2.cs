/*
 * Runs a dialog that shows a sequence of ClientFormBase pages one at a time in a single panel and
 * moves between them in response to commands sent through Dispatch. Pages call Dispatch with
 * UiLayer.UIInternal and an ActionKind value. The form keeps a 1-based activeSessionNumber into
 * uiSessions, swaps the visible page and reports which navigation buttons apply to it. The
 * finishing command sets DialogResult to OK and checks which page types are in the list. Depending
 * on that, it creates folders or stores empty values through CredentialStore, and may start an
 * external program. Asynchronous dispatch through BeginDispatch is not supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


/// <summary>
/// Мастер настройки
/// </summary>
public sealed class MainForm2 : Form, AppController
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panelOfSession;
    /// <summary>
    /// Ordered wizard pages; the page the user sees as number N is uiSessions[N-1]. SET_SESSIONS
    /// replaces this reference with the caller's list object, so both sides then share one list.
    /// </summary>
    private List<ClientFormBase> uiSessions = new List<ClientFormBase>();
    /// <summary>
    /// 1-based position of the shown page. GO_NEXT and GO_PREVIOUS keep it within
    /// 1..uiSessions.Count, but SET_SESSIONS does not adjust it.
    /// </summary>
    private int activeSessionNumber = 1;

    /// <summary>
    /// ----
    /// </summary>
    public MainForm2()
    {
        // Must run before DisplayActiveSessionPanel, because panelOfSession is created here and
        // the page is added to it.
        InitializeComponent();

        // The wizard starts with a single WizardPanel. The list changes only through SET_SESSIONS.
        WizardPanel Session = new WizardPanel(this);

        // The page is given this form as its AppController, so its button clicks come back as
        // commands through Dispatch.
        uiSessions.Add(Session);
        activeSessionNumber = 1;

        // DisplayActiveSessionPanel reads the field activeSessionNumber, not this argument, so
        // setting the field first is what matters.
        DisplayActiveSessionPanel(activeSessionNumber);
    }

    /// <summary>
    /// Обработка внутренних команд
    /// </summary>
    public object Dispatch(UiLayer behavior, int subBehavior, object sender, object anyObject)
    {
        object result = null;

        // Внутренние команды формирования формы
        if (behavior == UiLayer.UIInternal)
        {
            // Any behavior other than UIInternal is ignored and the caller gets null.
            result = UiInternalProcessor(behavior, subBehavior, sender, anyObject);
        }

        return result;
    }
    public AsyncCallResult BeginDispatch(AsyncCallback callback, object state, UiLayer behavior, int subBehavior, object sender, object anyObject)
    {
        // Every call throws; callers must use the synchronous Dispatch.
        throw new NotSupportedException();
    }

    // Внутренняя команда
    private object UiInternalProcessor(UiLayer behavior, int ID, object sender, object anyObject)
    {
        object result = null;

        // ID is cast to ActionKind; an ID with no matching case returns null.
        switch ((ActionKind)ID)
        {
            case ActionKind.GO_NEXT:
                {
                    // Moves forward only when a later page exists: with 3 pages and page 3 active,
                    // nothing happens.
                    if (activeSessionNumber < uiSessions.Count)
                    {
                        activeSessionNumber++;
                        DisplayActiveSessionPanel(activeSessionNumber);
                    }
                    break;
                }
            // Назад
            case ActionKind.GO_PREVIOUS:
                {
                    // Page 1 is the lower bound; going back from it does nothing.
                    if (activeSessionNumber > 1)
                    {
                        activeSessionNumber--;
                        DisplayActiveSessionPanel(activeSessionNumber);
                    }
                    break;
                }
            // Обработка кнопки завершения
            case ActionKind.GO_CONNECT_TO_MT5:
                {
                    // When the form is shown modally, setting DialogResult to OK closes it once
                    // this handler returns. It is set before the folder work, so the result stays
                    // OK even if those steps throw.
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    CredentialStore.SaveToggleSix(true);


                    bool f1_readRunning = false;
                    bool f2_readNews = false;
                    bool f3_pushSignal = false;
                    bool f4_output = false;

                    // Each flag records whether a page of the matching type exists anywhere in
                    // uiSessions, whichever page is active. SetupDialog and ConfirmationForm both
                    // set the first flag.
                    foreach (ClientFormBase uiSessionIteration in uiSessions)
                    {
                        SetupDialog AU3 = uiSessionIteration as SetupDialog;
                        ConfirmationForm DP3 = uiSessionIteration as ConfirmationForm;
                        DataPathForm AG3 = uiSessionIteration as DataPathForm;
                        DataDirectoryForm DV3 = uiSessionIteration as DataDirectoryForm;
                        ExportPage AM3 = uiSessionIteration as ExportPage;



                        if ((AU3 != null) || (DP3 != null))
                        {
                            f1_readRunning = true;
                        }

                        if (AG3 != null)
                        {
                            f2_readNews = true;
                        }

                        if (DV3 != null)
                        {
                            f3_pushSignal = true;
                        }

                        if (AM3 != null)
                        {
                            f4_output = true;
                        }
                    }

                    // Steps run in this order; an exception in one skips all later ones and is
                    // discarded by the empty catch.
                    try
                    {
                        if (f1_readRunning)
                        {
                            DataFolderSetup.CreateMainFolders();
                        } else
                        {
                            // Without a SetupDialog or ConfirmationForm page, SaveTextFour is
                            // called with an empty string instead of creating folders.
                            CredentialStore.SaveTextFour(string.Empty);
                        }


                        if (f2_readNews)
                        {
                            DataFolderSetup.CreateAltFolders();


                            // ShowTradeServerWindow may call Application.Exit. That call returns
                            // to its caller, so the steps for the remaining flags still run.
                            ShowTradeServerWindow();
                        } else
                        {
                            CredentialStore.SaveTextNine(string.Empty);
                        }

                        if (f3_pushSignal)
                        {
                            DataFolderSetup.CreateLegacyFolders();
                        } else
                        {
                            CredentialStore.SaveTextFourteen(string.Empty);
                        }

                        // Only a missing ExportPage causes a save here; when one is present,
                        // nothing is written for it.
                        if (!f4_output)
                        {
                            CredentialStore.SaveToggleTwelve(false);
                        }
                    } catch
                    {
                        ;
                    }

                    break;
                }
            case ActionKind.SET_SESSIONS:
                {
                    // A null or non-list argument leaves the current list in place.
                    // activeSessionNumber is not reset in either case.
                    if (anyObject as List<ClientFormBase> != null)
                    {
                        uiSessions = anyObject as List<ClientFormBase>;
                    }
                    break;
                }
            case ActionKind.GET_BUTTON_DATAS:
                {
                    // Returns the live list, so a caller that changes it changes the wizard's
                    // pages.
                    result = uiSessions;
                    break;
                }
            case ActionKind.GET_ACTIVE_BUTTONS:
                {
                    // With 3 pages: page 1 gives NEXT; page 2 gives PREV and NEXT; page 3 gives
                    // PREV and MT5. A single page gives only MT5.
                    List<AccountState> activeButtons = new List<AccountState>();
                    if (activeSessionNumber > 1)
                        activeButtons.Add(AccountState.PREV);

                    if (uiSessions.Count > activeSessionNumber)
                        activeButtons.Add(AccountState.NEXT);

                    if (uiSessions.Count == activeSessionNumber)
                        activeButtons.Add(AccountState.MT5);

                    result = activeButtons;
                    break;
                }
        }
        return result;
    }


    /// <summary>
    /// Отобразить панель сессии
    /// </summary>
    /// <param name="numberOfSession"></param>
    private void DisplayActiveSessionPanel(int numberOfSession)
    {
        // Reads the field activeSessionNumber; numberOfSession is not used. An index past the end
        // of the list leaves the current page displayed.
        if (activeSessionNumber > uiSessions.Count)
        {
            return;
        }

        // Текущая сессия
        ClientFormBase currentSession = uiSessions[activeSessionNumber - 1];


        // Запрос инфо формы
        currentSession.Dispatch(UiLayer.UIInternal, (int)ActionKind.INITIALIZE, this, null);


        // Очистить панель
        while (panelOfSession.Controls.Count > 0)
        {
            // The page has already received INITIALIZE, so its buttons are set before it appears.
            // Removing a control does not dispose it, so earlier pages keep their state and can be
            // re-added when going back.
            panelOfSession.Controls.RemoveAt(0);
        }

        // Добавить новую панель
        panelOfSession.Controls.Add(currentSession);
        currentSession.Dock = DockStyle.Fill;
    }

    /// <summary>
    /// When PathProvider reports that a restart is required, shows a message pointing to logs.txt
    /// in the terminal directory, starts Terminal.lnk with "/skipupdate /min" and exits the
    /// application. Otherwise it starts terminal64.exe from that directory and returns.
    /// </summary>
    private void ShowTradeServerWindow()
    {
        string logFile = PathProvider.GetTerminalDirectory();
        bool bAgentStearmError = PathProvider.IsRestartRequired();
        string filePath;
        if (bAgentStearmError)
        {
            string cap1 = "Дополнительное окно";
            string s2 = "Предыдущий запуск завершился ошибками. Последнее окно будет закрыто и заменено на то, что показывает окно ниже =>>> " + logFile + "\\logs.txt";
            System.Windows.Forms.MessageBox.Show(s2, cap1);
            filePath = System.IO.Path.Combine(logFile, "Terminal.lnk");
        } else
        {
            filePath = System.IO.Path.Combine(logFile, "terminal64.exe");
        }

        // A missing file is skipped without any message; in the restart case the exit below still
        // happens.
        if (System.IO.File.Exists(filePath))
        {
            if (bAgentStearmError)
            {
                System.Diagnostics.Process.Start(filePath, "/skipupdate /min");
            } else
            {
                System.Diagnostics.Process.Start(filePath);
            }
        }


        if (bAgentStearmError)
        {
            System.Windows.Forms.Application.Exit();
        }
    }

    /// <summary>
    /// --
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// ---
    /// </summary>
    private void InitializeComponent()
    {
        this.panelOfSession = new System.Windows.Forms.Panel();
        this.SuspendLayout();

        //
        this.panelOfSession.Dock = DockStyle.Fill;
        this.panelOfSession.Location = new System.Drawing.Point(0, 0);
        this.panelOfSession.Name = "panelOfSession";
        this.panelOfSession.Size = new System.Drawing.Size(414, 302);
        this.panelOfSession.TabIndex = 0;
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(414, 302);

        this.Controls.Add(this.panelOfSession);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "Log";
        this.Text = "BrEZ:Workers Test 4";
        this.ResumeLayout(false);
    }
}
