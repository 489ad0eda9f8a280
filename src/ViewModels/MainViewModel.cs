/*
 * Shell view model holding the visible page and a stack of modal overlays. A LoginViewModel is
 * pushed first and leaves the stack only through its success callback. The navigation commands
 * swap CurrentViewModel for instances resolved from the service provider. FecharModalCommand pops
 * the topmost overlay, but never the login.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Interfaces.UI; 
using Microsoft.Extensions.DependencyInjection;

namespace Coletor_Galdelia.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IDialogService _dialogService; 
        
        private BaseViewModel _currentViewModel;
        public BaseViewModel CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                _currentViewModel = value;
                OnPropertyChanged(nameof(CurrentViewModel));
            }
        }

        /// <summary>
        /// Treated as a stack: the last item is the topmost overlay and is the one
        /// FecharModalCommand removes.
        /// </summary>
        public ObservableCollection<object> ModalDialogs { get; } = new ObservableCollection<object>();

        public ICommand ShowOperacoesCommand { get; }
        public ICommand ShowCadastrosCommand { get; }
        public ICommand ShowConfiguracoesCommand { get; }
        public ICommand AbrirEditorLayoutCommand { get; }
        public ICommand FecharModalCommand { get; }

        public MainViewModel(IServiceProvider serviceProvider, IDialogService dialogService, IRemoteDatabaseService remoteDb, ILocalDatabaseService localDb)
        {
            _serviceProvider = serviceProvider;
            _dialogService = dialogService;

            // Built directly rather than resolved, reusing the database services injected here.
            var loginVm = new LoginViewModel(remoteDb, localDb);
            ModalDialogs.Add(loginVm);

            // Removes only this login instance, and only if it is still present.
            loginVm.AoLogarComSucesso = () => {
                if (ModalDialogs.Contains(loginVm))
                    ModalDialogs.Remove(loginVm);
            };

            // GetService returns null for an unregistered type; the null-forgiving operator only
            // silences the compiler.
            CurrentViewModel = _serviceProvider.GetService<OperacoesViewModel>()!;
            
            ShowOperacoesCommand = new RelayCommand(() => CurrentViewModel = _serviceProvider.GetService<OperacoesViewModel>()!);
            ShowCadastrosCommand = new RelayCommand(() => CurrentViewModel = _serviceProvider.GetService<CadastroViewModel>()!);
            ShowConfiguracoesCommand = new RelayCommand(() => CurrentViewModel = _serviceProvider.GetService<ConfiguracoesViewModel>()!);

            AbrirEditorLayoutCommand = new RelayCommand(() => _dialogService.MostrarEditorLayout());
            
            FecharModalCommand = new RelayCommand(() => 
            {
                if (ModalDialogs.Count > 0)
                {
                    // The login overlay cannot be closed this way, so it blocks the app until a
                    // login succeeds.
                    if (ModalDialogs[^1] is LoginViewModel) return;
                    
                    ModalDialogs.RemoveAt(ModalDialogs.Count - 1);
                    
                    // Re-resolves the operations page after a modal closes. Whether this gives a
                    // fresh instance depends on how the type is registered.
                    if (CurrentViewModel is OperacoesViewModel)
                    {
                        CurrentViewModel = _serviceProvider.GetService<OperacoesViewModel>()!;
                    }
                }
            });
        }

        /// <summary>
        /// Pushes onto the top of the stack, so the next FecharModalCommand closes it first.
        /// </summary>
        public void AbrirModal(object viewModel)
        {
            ModalDialogs.Add(viewModel);
        }
    }
}
