/*
 * Shows a login dialog that checks an email and password with the server through ApiService and,
 * when the error text calls for it, falls back to a login from data cached at the last online
 * login. On success it fills SessionContext.Current and AuthorizedTenantIds, then sets
 * DialogResult to true, which closes the dialog for its caller. A remembered email is loaded when
 * the window is built, drives autocomplete in the email box, and is saved or cleared after each
 * online login according to the remember checkbox. F5 starts a manual hotfix check through
 * HotfixService, guarded so only one check runs at a time.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ParkingManager.Services;
 
namespace ParkingManager.Windows
{
   public partial class LoginWindow:System.Windows.Window
    {
       private const string RegistryPath="Software\\ParkingManager";
       /// <summary>
       /// Tenant ids, as strings, that the login may use; empty until DoLoginAsync or
       /// TryOfflineLoginAsync sets it just before DialogResult becomes true.
       /// </summary>
       public System.Collections.Generic.List<string>AuthorizedTenantIds{get;private set;} =new System.Collections.Generic.List<string>();
       /// <summary>
       /// Set by LoadSavedLogin; stays null when no email is stored, which turns autocomplete off
       /// in CompleteTypedEmail.
       /// </summary>
       private string _rememberedEmail;
       /// <summary>
       /// True while RunHotfixManualCheck awaits or shows a dialog, so repeated F5 presses neither
       /// start a second check nor open a second dialog.
       /// </summary>
       private bool _hotfixCheckRunning;
      public LoginWindow()
         {
            InitializeComponent();
            VersionText.Text =lr.sr.bG()+UpdateService.Instance.CurrentVersionString+lr.sr.CU();
            // Runs after InitializeComponent because it writes into the input controls.
            LoadSavedLogin();
            EmailInput.Focus();
         }
      private void LoadSavedLogin()
      {
         // Any failure while reading the stores is swallowed, and the form keeps whatever was
         // filled before the failure.
         try
         {
            var email =EncryptedConfig.GetLastEmail();
            if (string.IsNullOrEmpty(email))
            {
                           // Reached only when the encrypted config holds no email; an email found
                           // in the registry value is copied into the config and the registry
                           // value is then deleted, so later starts read it from the config.
                           using var key =Microsoft.Win32.Registry.CurrentUser.OpenSubKey(lr.sr.Cu());
               email=key?.GetValue(lr.sr.CV()) as string;

               if (!string.IsNullOrEmpty(email))

               {
                  EncryptedConfig.SetLastEmail(email);
                  using var writeKey =Microsoft.Win32.Registry.CurrentUser.OpenSubKey(lr.sr.Cu(),writable: true);
                  writeKey?.DeleteValue(lr.sr.CV(),throwOnMissingValue: false);
               }
            }

            if (string.IsNullOrEmpty(email)) return;

            EmailInput.Text=email;
            _rememberedEmail=email;
            // The password and the checked remember box are restored only when the credential
            // store holds a password for this email.
            var password=CredentialManagerService.LoadPassword(email);
            if (!string.IsNullOrEmpty(password))
            {
               PasswordInput.Password=password;
               RememberCheck.IsChecked=true;
            }
         }
         catch
         {
         }
      }
       /// <summary>
       /// Errors are swallowed so that a failing store never undoes a login that has already
       /// succeeded.
       /// </summary>
       private void TrySaveLogin(string email,string password)
                 {
            try
            {
               EncryptedConfig.SetLastEmail(email);
               CredentialManagerService.SavePassword(email,password);
            }
            catch
            {
            } 
        }

      private void TryClearSavedLogin()
      {
         try
         {
            // The email is read before its config entry is deleted because it is the key under
            // which the password is removed.
            var email=EncryptedConfig.GetLastEmail();
            EncryptedConfig.Delete(lr.sr.Cv());

            if (!string.IsNullOrEmpty(email)) 
               CredentialManagerService.DeletePassword(email);
            using var key =Microsoft.Win32.Registry.CurrentUser.OpenSubKey(lr.sr.Cu(),writable: true);
            key?.DeleteValue(lr.sr.CV(),throwOnMissingValue: false);
         }
         catch
         {
         }
      }
                private void EmailInput_PreviewTextInput(object sender,System.Windows.Input.TextCompositionEventArgs e)
                {
         // PreviewTextInput fires before the character reaches the box; queuing at Input priority
         // runs the completion after Text and CaretIndex have been updated.
         Dispatcher.BeginInvoke(new System.Action(CompleteTypedEmail),System.Windows.Threading.DispatcherPriority.Input);
      }

      private void CompleteTypedEmail()
      {
         if (string.IsNullOrEmpty(_rememberedEmail)) return;

         var text =EmailInput.Text;
         var caret =EmailInput.CaretIndex;
         var typedPrefix=text.Substring(0,caret);
         if (typedPrefix.Length==0||typedPrefix.Length>=_rememberedEmail.Length) return;
         if (!_rememberedEmail.StartsWith(typedPrefix,System.StringComparison.OrdinalIgnoreCase)) return;

         EmailInput.Text=_rememberedEmail;
         EmailInput.SelectionStart=typedPrefix.Length;
         EmailInput.SelectionLength=_rememberedEmail.Length-typedPrefix.Length;
      }

      private void PasswordInput_GotFocus(object sender,System.Windows.RoutedEventArgs e)
      {
         // Selecting a restored password lets the operator overwrite it by typing.
         if (!string.IsNullOrEmpty(PasswordInput.Password))
         {
            PasswordInput.SelectAll();
         }
      }

      private void Window_PreviewKeyDown(object sender,System.Windows.Input.KeyEventArgs e)
      {
         // While a login runs the button is disabled, and Enter waits for it like a click would.
         if (e.Key==System.Windows.Input.Key.Enter&&LoginButton.IsEnabled)
         { 
            // Handled is left unset for Enter, so the key still reaches the focused control.
            _=DoLoginAsync();
         }

          if (e.Key==System.Windows.Input.Key.F5)
         {
           _=RunHotfixManualCheck();
           e.Handled =true;
         }
      }

        private async System.Threading.Tasks.Task RunHotfixManualCheck()
      {
         if (_hotfixCheckRunning) return;
         _hotfixCheckRunning = true;
         try
         {
            var hotfixService =HotfixService.Instance;
            // After the check, exactly one outcome is shown: the hotfix dialog, an error for a
            // version too old naming manifest version, minimum base version and current version,
            // an error carrying LastError, or an information message.
            var hasUpdate =await hotfixService.CheckAsync();
            if (hasUpdate)
            {
               var dialog =new HotfixDialog(hotfixService)
               {
                  Owner =this
               };
               dialog.ShowDialog();
               return;
            }

            if (hotfixService.VersionTooOld)
            {
               MessageDialog.ShowError(
                  this,
                  lr.sr.IN(),
                  $"{lr.sr.In()}{hotfixService.LatestManifest?.Version}{lr.sr.IO()}{lr.sr.Io()}{hotfixService.LatestManifest?.BaseVersionMin}{lr.sr.IP()}{hotfixService.CurrentVersionString}{lr.sr.Ip()}{lr.sr.IQ()}");
               return;
            }
            else if (!string.IsNullOrEmpty(hotfixService.LastError))
            {
               MessageDialog.ShowError(this,lr.sr.IN(),lr.sr.Iq()+hotfixService.LastError);
            }
            else
            {
                        MessageDialog.ShowInfo(this,lr.sr.IN(),lr.sr.IR());
            }
         }
         finally
         {
            // Clears the guard even when the check throws, and only after any dialog has closed.
            _hotfixCheckRunning=false;
            }
      }
                private void LoginButton_Click(object sender, RoutedEventArgs e) => _ = DoLoginAsync();

      private void ForgotPassword_Click(object sender,System.Windows.RoutedEventArgs e)
      {
         try
         {
            // UseShellExecute lets the shell open the address with its default handler; a failure
            // to start is ignored.
            Process.Start(new ProcessStartInfo(AppConstants.ForgotPasswordUrl){UseShellExecute = true});
         }
         catch
         {
         }
      }

      private async System.Threading.Tasks.Task DoLoginAsync()
      {
         // The email is trimmed but the password is not; both must be non-empty before any network
         // call.
         var email =EmailInput.Text.Trim();
         var password =PasswordInput.Password;

         if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
         {
            ShowError(lr.sr.Ir());
            return;
         }

         // With no usable server address (none stored, built-in one not absolute) the operator
         // enters it first; ApiService reads the address when it is first used.
         if (!System.Uri.TryCreate(AppConstants.ApiBaseUrl,System.UriKind.Absolute,out _))
         {
            // Cancelling the setup dialog ends the attempt and leaves the form unchanged.
            if (new ApiSetupDialog{Owner=this}.ShowDialog()!=true) return;
            AppConstants.ResetApiBaseUrl();
         }

         // Disabling LoginButton is what makes Window_PreviewKeyDown ignore Enter while this call
         // is in flight.
         SetLoading(loading: true);
         HideError();

         var (success,tenants,days,error)=await ApiService.Instance.LoginAsync(email,password);
         SetLoading(loading: false);

         if (!success)
         {
            // Only failures whose error text matches ShouldOfferOfflineLogin go offline; every
            // other failure clears the password and shows the error or a default text.
            if (ShouldOfferOfflineLogin(error))
            {
               await TryOfflineLoginAsync(email,password);
               return;
            }

            ShowError(error ?? lr.sr.IS());
            PasswordInput.Clear();
            PasswordInput.Focus();
            return;
         }

         // The remember choice is applied only after a successful online login.
         if (RememberCheck.IsChecked == true)
            TrySaveLogin(email,password);
         else
            TryClearSavedLogin();

         // With more than one tenant the operator must pick one; cancelling clears the session,
         // and otherwise the days value is re-read from the session after the pick.
         if (tenants!=null&& tenants.Count>1)
         {
                var picker =new TenantSelectionWindow(tenants);
            if (picker.ShowDialog() != true)
            {
               SessionContext.Current.Clear();
               return;
            }
            days=SessionContext.Current.LicenseDaysRemaining;
         }

         // Caches the user record, the JWT and refresh token keyed by email and tenant, the
         // password hash and the online contact, which TryOfflineLoginAsync later checks.
         if (SessionContext.Current.TenantId.HasValue &&SessionContext.Current.Token!=null)
         {
            LocalUserCacheService.SaveUser(
               email:email,
               userId:SessionContext.Current.UserId ?? lr.sr.w(),
               displayName:SessionContext.Current.UserName ?? email,
               role:SessionContext.Current.Role ?? lr.sr.w(),
               tenantId:SessionContext.Current.TenantId.Value,
               tenantName:SessionContext.Current.Profile?.TenantName ?? lr.sr.w()
            );
                           var tenantId=SessionContext.Current.TenantId.Value.ToString();
            CredentialManagerService.SaveJwt(email,tenantId,SessionContext.Current.Token);
            if (!string.IsNullOrEmpty(SessionContext.Current.RefreshToken))
            {
               CredentialManagerService.SaveRefreshToken(email,tenantId,SessionContext.Current.RefreshToken);
            }
            CredentialManagerService.SavePasswordHash(email,password);
            CredentialManagerService.RecordOnlineContact();
            ClientOfflineGrantService.RefreshAsync();
         }

         if (days.HasValue&& days.Value>0)
         {
            // Shown only for a positive day count; the unit text is chosen by whether days is
            // exactly 1.
            MessageDialog.ShowWarning(
               this,
               lr.sr.Is(),
               $"{lr.sr.IT()}{days.Value}{lr.sr.Cg()}{(days.Value == 1 ? lr.sr.Ch() : lr.sr.CH())}{lr.sr.bz()}"
            );
                     }

         ApiService.Instance.LogAuditAsync(ParkingManager.DataModel.Enums.AuditAction.UserLogin,lr.sr.hr(),SessionContext.Current.UserId??lr.sr.w(),$"{lr.sr.It()}{email}{lr.sr.IU()}{SessionContext.Current.TenantId}");
                  // When no tenant list came back, the session's own tenant becomes the single
                  // authorized id.
                  AuthorizedTenantIds= tenants?.Select(t=>t.Id.ToString()).ToList() ?? new();
         if (AuthorizedTenantIds.Count ==0 &&SessionContext.Current.TenantId.HasValue)
         {
             AuthorizedTenantIds=new System.Collections.Generic.List<string>{
                 SessionContext.Current.TenantId.Value.ToString()
             };
         }
         DialogResult = true;
      }

      /// <summary>
      /// Checks run in a fixed order: last stored key, same email ignoring case, password hash, JWT
      /// structure, offline grant, cached user. Each failure shows its own error and returns before
      /// any session is set.
      /// </summary>
      private async System.Threading.Tasks.Task TryOfflineLoginAsync(string email,string password)
      {
         var lastKey=CredentialManagerService.LoadLastKey();
         if (lastKey==null)
         {
            ShowError(lr.sr.Iu());
            return;
         }

         var (savedEmail,savedTenantId)=lastKey.Value;
         if (!savedEmail.Equals(email,System.StringComparison.OrdinalIgnoreCase))
         {
            ShowError(lr.sr.IV()+savedEmail);
            return;
         }

         // The typed password must match the one of the last online login with this email.
         if (!CredentialManagerService.VerifyPasswordHash(email,password))
         {
            ShowError(lr.sr.IS());
            return;
         }

                  var cachedJwt=CredentialManagerService.LoadJwt(email,savedTenantId);
         if (cachedJwt==null || !CredentialManagerService.IsJwtStructurallyValid(cachedJwt))
         {
            ShowError(lr.sr.Iv());
            return;
         }

         var grantStatus=ClientOfflineGrantService.GetStatus();
         if (grantStatus==ClientOfflineGrantService.GrantStatus.Expired)
         {
            ShowError(lr.sr.IW());
            return;
         }
         if (grantStatus==ClientOfflineGrantService.GrantStatus.Invalid)
         {
            ShowError(lr.sr.Iw());
            return;
         }
         // A missing grant is still accepted while the offline window is valid. Otherwise the age
         // is shown in whole hours, for example 49.7 hours as 49, with a separate text when
         // GetOfflineAge returns TimeSpan.MaxValue.
         if (grantStatus==ClientOfflineGrantService.GrantStatus.NotFound
            && !CredentialManagerService.IsOfflineWindowValid())
         {
            var age=CredentialManagerService.GetOfflineAge();
            var ageText =age==System.TimeSpan.MaxValue ? lr.sr.Ix() : $"{(int)age.TotalHours}{lr.sr.IX()}";
            ShowError(lr.sr.IY()+ageText+lr.sr.Iy());
            return;
         }

         var cachedUser=LocalUserCacheService.GetUser(savedEmail,savedTenantId);
         if (cachedUser==null)
         {
            ShowError(lr.sr.IZ());
            return;
         }

         // A tenant id that does not parse as a Guid gives a session without a tenant.
         var tenantGuid=System.Guid.TryParse(savedTenantId,out var g)?(System.Guid?)g:null;
         var refreshToken=CredentialManagerService.LoadRefreshToken(email,savedTenantId);
         SessionContext.Current.SetAuth(
            cachedJwt,
            cachedUser.UserId,
            tenantGuid,
            cachedUser.DisplayName,
            cachedUser.Role,
            refreshToken:refreshToken,
            email:email);

         // The session is already set, so a cancel must clear it again.
         var result=System.Windows.MessageBox.Show(
            $"{lr.sr.Iz()}{cachedUser.DisplayName}{lr.sr.an()}{cachedUser.Role}{lr.sr.iA()}",
            lr.sr.ia(),
            MessageBoxButton.OKCancel,
            MessageBoxImage.Warning);

         if (result != MessageBoxResult.OK)
         {
            SessionContext.Current.Clear();
            return;
         }

         // An empty saved tenant id gives an empty list.
         AuthorizedTenantIds = string.IsNullOrEmpty(savedTenantId)
            ? new System.Collections.Generic.List<string>()
            : new System.Collections.Generic.List<string>{savedTenantId};

         DialogResult = true;

         await System.Threading.Tasks.Task.CompletedTask;
      }

      private static bool ShouldOfferOfflineLogin(string? error)
      {
         if (string.IsNullOrEmpty(error)) return false;
         // Lowercased with ToLower, which follows the current culture; the error qualifies if it
         // contains any of six fragments, and null or empty never does.
         var normalized=error.ToLower();
         return normalized.Contains(lr.sr.CW()) ||normalized.Contains(lr.sr.Cw())
             || normalized.Contains(lr.sr.CX()) ||normalized.Contains(lr.sr.Cx())
             || normalized.Contains(lr.sr.CY()) || normalized.Contains(lr.sr.Cy());
      }

      private void ShowError(string message)
      {
         ErrorText.Text = message;
         ErrorPanel.Visibility = System.Windows.Visibility.Visible;
      }

      private void HideError()
      {
         ErrorPanel.Visibility = System.Windows.Visibility.Collapsed;
      }

      /// <summary>
      /// Locks every input together so email, password and remember choice cannot change while the
      /// server is asked.
      /// </summary>
      private void SetLoading(bool loading)
      {
         LoginButton.IsEnabled = !loading;
         EmailInput.IsEnabled = !loading;
         PasswordInput.IsEnabled = !loading;
         RememberCheck.IsEnabled = !loading;
         LoadingPanel.Visibility = loading
            ? System.Windows.Visibility.Visible
            : System.Windows.Visibility.Collapsed;
      }
   }
}
