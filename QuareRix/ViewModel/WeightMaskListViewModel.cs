/*
 * Holds the weight mask list and the four commands that act on it, with every change going through
 * ServiceConnection.Client. Add and edit open an AddEditWeightMaskViewModel in a modal
 * AddEditWeightMaskWindow owned by MainOwner, and send the edited DTO only when the dialog returns
 * true. Delete sends the selected row's DTO directly, and each successful service call is followed
 * by a full reload of the list from the service. The constructor only creates an empty collection,
 * so Initialize must be called to load the list the first time. A failed service call is logged
 * and shown in a message box, and the list is left as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using log4net;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Wrappers;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Windows;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel
{
    public class WeightMaskListViewModel : DependencyObject
    {
        private ILog _log;
        /// <summary>
        /// Used as the Owner of every add or edit dialog, so each one opens modally over this
        /// window.
        /// </summary>
        public Window MainOwner { get; set; }

        /// <summary>
        /// A dependency property, because RefreshWeightMaskList replaces the whole collection and
        /// bindings must be told about the new instance.
        /// </summary>
        public static readonly DependencyProperty WeightMasksProperty = DependencyProperty.Register( "WeightMasks", 
                                                                                                     typeof( ObservableCollection< WeightMaskRow > ), 
                                                                                                     typeof( WeightMaskListViewModel ), 
                                                                                                     new PropertyMetadata( null ) );
        /// <summary>
        /// Its value drives the can-execute checks of the edit and delete commands.
        /// </summary>
        public static readonly DependencyProperty SelectedWeightMaskProperty = DependencyProperty.Register( "SelectedWeightMask", 
                                                                                                            typeof( WeightMaskRow ), 
                                                                                                            typeof( WeightMaskListViewModel ), 
                                                                                                            new PropertyMetadata( null ) );
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register( "RefreshCommand", 
                                                                                                        typeof( DelegateCommand ), 
                                                                                                        typeof( WeightMaskListViewModel ), 
                                                                                                        new PropertyMetadata( null ) );
        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register( "AddCommand", 
                                                                                                    typeof( DelegateCommand ), 
                                                                                                    typeof( WeightMaskListViewModel ), 
                                                                                                    new PropertyMetadata( null ) );
        public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register( "EditCommand", 
                                                                                                     typeof( DelegateCommand ), 
                                                                                                     typeof( WeightMaskListViewModel ), 
                                                                                                     new PropertyMetadata( null ) );
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register( "DeleteCommand", 
                                                                                                       typeof( DelegateCommand ), 
                                                                                                       typeof( WeightMaskListViewModel ), 
                                                                                                       new PropertyMetadata( null ) );

        public ObservableCollection< WeightMaskRow > WeightMasks
        {
            get { return (ObservableCollection<WeightMaskRow>)GetValue(WeightMasksProperty); }
            set { SetValue(WeightMasksProperty, value); }
        }

        public WeightMaskRow SelectedWeightMask
        {
            get { return (WeightMaskRow)GetValue(SelectedWeightMaskProperty); }
            set { SetValue(SelectedWeightMaskProperty, value); }
        }

        public DelegateCommand RefreshCommand
        {
            get { return (DelegateCommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        public DelegateCommand AddCommand
        {
            get { return (DelegateCommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        public DelegateCommand EditCommand
        {
            get { return (DelegateCommand)GetValue(EditCommandProperty); }
            set { SetValue(EditCommandProperty, value); }
        }

        public DelegateCommand DeleteCommand
        {
            get { return (DelegateCommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        public WeightMaskListViewModel( Window mainOwner )
        {
            _log = LogManager.GetLogger( "WeightMaskListViewModel" );

            MainOwner = mainOwner;

            WeightMasks = new ObservableCollection<WeightMaskRow>();
            
            RefreshCommand = new DelegateCommand( OnRefresh );
            AddCommand = new DelegateCommand( OnAdd );
            // Edit and delete are enabled only while a row is selected. OnEdit and OnDelete
            // dereference SelectedWeightMask without their own null check and depend on this
            // guard.
            EditCommand = new DelegateCommand( OnEdit, 
                                               () => SelectedWeightMask != null );
            DeleteCommand = new DelegateCommand( OnDelete, 
                                                 () => SelectedWeightMask != null );
        }

        /// <summary>
        /// The first load happens here rather than in the constructor, so the list stays empty
        /// until a caller invokes Initialize.
        /// </summary>
        public void Initialize()
        {
            RefreshWeightMaskList();
        }

        public void Deinitialize()
        {}

        //Считываем список весовых масок из БД
        private void RefreshWeightMaskList()
        {
            WeightMaskDto[] weightMasks = null;

            try
            {
                // A blocking service call made on the calling thread.
                weightMasks = ServiceConnection.Client.GetWeightMasks();
            }
            catch( Exception error )
            {
                _log.Error( "Ошибка при считывании списка весовых масок", error );
                MessageBox.Show( error.Message, 
                                 "Ошибка при считывании списка весовых масок!", 
                                 MessageBoxButton.OK, 
                                 MessageBoxImage.Hand );
                // Returning early keeps the previous collection on screen rather than clearing it.
                return;
            }

            // The new collection is sorted by Name with the default string comparer, so masks
            // named "beta" and "alpha" come back as alpha, beta. Each DTO is wrapped in a
            // WeightMaskRow.
            WeightMasks = new ObservableCollection<WeightMaskRow>( weightMasks.OrderBy( wm => wm.Name ).
                                                                              Select( wm => new WeightMaskRow(wm) ) );
        }

        private void OnRefresh()
        {
            RefreshWeightMaskList();
        }

        private void OnAdd()
        {
            var vm = new AddEditWeightMaskViewModel();
            // ShowDialog blocks until the dialog closes; its nullable result decides whether the
            // mask is saved.
            bool? dialogResult = new AddEditWeightMaskWindow( vm ) { Owner = MainOwner }.ShowDialog();

            if( dialogResult.GetValueOrDefault() == true && dialogResult.HasValue )
            {
                // The dialog's working DTO, already validated by its OK command, is sent as-is
                // with the Guid created in add mode.
                WeightMaskDto weightMask = vm.WeightMask;
                _log.Debug( "WCF-запрос на добавление весовой маски: " + weightMask );
                try
                {
                    ServiceConnection.Client.AddWeightMask( weightMask );
                }
                catch( Exception error )
                {
                    _log.Error( "Ошибка при добавлении весовой маски", error );
                    MessageBox.Show( error.Message, 
                                     "Ошибка при добавлении весовой маски!", 
                                     MessageBoxButton.OK, 
                                     MessageBoxImage.Hand );
                    // On failure the list is not reloaded and the entered mask is not kept
                    // anywhere.
                    return;
                }

                RefreshWeightMaskList();
            }
        }

        private void OnEdit()
        {
            // The dialog edits a copy of the row's DTO, so after a cancel or a failed update the
            // row in the list is unchanged.
            var vm = new AddEditWeightMaskViewModel( SelectedWeightMask.WeightMask );
            bool? dialogResult = new AddEditWeightMaskWindow( vm ) { Owner = MainOwner }.ShowDialog();

            if( dialogResult.GetValueOrDefault() == true && dialogResult.HasValue )
            {
                WeightMaskDto weightMask = vm.WeightMask;
                _log.Debug( "WCF-запрос на обновление весовой маски: " + weightMask );
                try
                {
                    // The copy keeps the original Id, which is how the service call refers to the
                    // existing mask.
                    ServiceConnection.Client.UpdateWeightMask( weightMask );
                }
                catch( Exception error )
                {
                    _log.Error( "Ошибка при обновлении весовой маски", error );
                    MessageBox.Show( error.Message, 
                                     "Ошибка при обновлении весовой маски!", 
                                     MessageBoxButton.OK, 
                                     MessageBoxImage.Hand );
                    return;
                }

                RefreshWeightMaskList();
            }
        }

        /// <summary>
        /// Runs as soon as the command fires, with no prompt in this method, and sends the whole
        /// DTO of the selected row.
        /// </summary>
        private void OnDelete()
        {
            _log.Debug( "WCF-запрос на удаление весовой маски: " + SelectedWeightMask.WeightMask );
            try
            {
                ServiceConnection.Client.DeleteWeightMask( SelectedWeightMask.WeightMask );
            }
            catch( Exception error )
            {
                _log.Error( "Ошибка при удалении весовой маски", error );
                MessageBox.Show( error.Message, 
                                 "Ошибка при удалении весовой маски!", 
                                 MessageBoxButton.OK, 
                                 MessageBoxImage.Hand );
                return;
            }

            // The reload replaces the collection, so the deleted row disappears only after the
            // service has confirmed the call.
            RefreshWeightMaskList();
        }
    }
}
