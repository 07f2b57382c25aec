/*
 * Drives the dialog that adds or edits one weight mask. The constructor prepares a working
 * WeightMaskDto: a new one with a fresh Guid, or a copy of the mask passed in. It also fills the
 * type list and the example lines, then wires the OK and Cancel commands. OK runs CheckWeightMask,
 * which stops at the first broken rule, shows a message box and returns false; CloseView is raised
 * with DialogResult true only when the check passes, while Cancel raises it with false and checks
 * nothing. Classic masks are checked by counting letter runs with GetGroups; other types are
 * checked by counting group constants in the text and then compiling it as a Regex.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using log4net;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Properties;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Wrappers;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Common;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel
{
    /// <summary>
    /// A DependencyObject, so its instances must be used on the thread that created them, which for
    /// WPF is the UI thread that shows the dialog.
    /// </summary>
    public class AddEditWeightMaskViewModel : DependencyObject
    {
        /// <summary>
        /// The payload of CloseView. It is true after a mask passed validation on OK and false on
        /// Cancel, and it is nullable like Window.DialogResult.
        /// </summary>
        public class WindowsEventArgs : EventArgs
        {
            public bool? DialogResult { get; set; }
        }

        /// <summary>
        /// Pairs one enum value with display text, giving a type list something to show while Type
        /// holds the value itself.
        /// </summary>
        public class WeightMaskTypeDtoWrapper
        {
            public WeightMaskTypeDto Type { get; set; }

            public string Description
            {
                // Computed on every read from Type through the Description extension; the
                // constructor always sets Type, so it is not null here.
                get { return Type.Description(); }
            }

            public WeightMaskTypeDtoWrapper( WeightMaskTypeDto type )
            {
                this.Type = type;
            }
        }

        private ILog _log;

        /// <summary>
        /// Filled once in the constructor; it is a plain property with no change notification, so
        /// replacing it later would not reach existing bindings.
        /// </summary>
        public  List<WeightMaskTypeDtoWrapper> WeightMaskTypeList { get; private set; }

        public List<string> WeightMaskExamples { get; private set; }

        /// <summary>
        /// Backed by a dependency property, so a bound window title follows changes made here.
        /// </summary>
        public string WindowTitle
        {
            get{ return (string)GetValue( WindowTitleProperty ); }
            set{ SetValue( WindowTitleProperty, value ); }
        }

        /// <summary>
        /// The working copy that the dialog edits. The caller reads it back after the dialog closes
        /// with a true result.
        /// </summary>
        public WeightMaskDto WeightMask
        {
            get{ return (WeightMaskDto)GetValue( WeightMaskProperty ); }
            set{ SetValue( WeightMaskProperty, value ); }
        }

        public DelegateCommand OkCommand
        {
            get{ return (DelegateCommand)GetValue( OkCommandProperty ); }
            set{ SetValue( OkCommandProperty, value ); }
        }

        public DelegateCommand CancelCommand
        {
            get{ return (DelegateCommand)GetValue( CancelCommandProperty ); }
            set{ SetValue( CancelCommandProperty, value ); }
        }

        public event EventHandler<WindowsEventArgs> CloseView;

        /// <summary>
        /// A null argument selects add mode and a non-null one selects edit mode; the mask passed
        /// in is never modified here.
        /// </summary>
        public AddEditWeightMaskViewModel( WeightMaskDto weightMask = null )
        {
            _log = LogManager.GetLogger( "WeightMaskListViewModel" );

            if( weightMask == null )
            {
                _log.Debug( "Запуск добавления новой весовой маски" );
                WindowTitle = "Добавление весовой маски";
                // The new mask gets its identifier here, so the DTO already carries an Id when the
                // list view model sends it to AddWeightMask.
                WeightMask = new WeightMaskDto { Id = Guid.NewGuid() };
            }
            else
            {
                _log.Debug( "Запуск редактирования весовой маски " + weightMask );
                // Only Id, Name, Type and MaskText are carried into the copy below. Any other
                // property of WeightMaskDto keeps its default value in the copy, which is the
                // object later sent to UpdateWeightMask.
                WindowTitle = "Редактирование весовой маски";
                //Сделали новый экземпляр объекта, чтобы не редактировать тот, который уже есть в содержимом ObservableСollection
                WeightMask = new WeightMaskDto { Id = weightMask.Id, Name = weightMask.Name, Type = weightMask.Type, MaskText = weightMask.MaskText };
            }

            //Типы весовых масок
            WeightMaskTypeList = new List<WeightMaskTypeDtoWrapper>();
            // One wrapper per defined enum value, in the order Enum.GetValues returns them, which
            // is by underlying value.
            foreach( WeightMaskTypeDto type in Enum.GetValues( typeof( WeightMaskTypeDto ) ) )
                WeightMaskTypeList.Add( new WeightMaskTypeDtoWrapper( type ) );

            //Примеры весовых масок
            WeightMaskExamples = new List<string>();
            // Examples are split only on "\r\n" and empty entries are dropped, so "A\r\n\r\nB"
            // yields "A" and "B", while lines separated by a bare "\n" stay joined as one entry.
            string[] examples = Resources.WeightMaskExamples.Split( new string[]{ "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
            WeightMaskExamples.AddRange( examples );
            
            // Neither command has a can-execute predicate, so OK is always enabled and validation
            // happens only inside OnOk.
            OkCommand = new DelegateCommand( OnOk );
            CancelCommand = new DelegateCommand( OnCancel );
        }

        /// <summary>
        /// Static field initializers run before the first use of these fields, so the registrations
        /// exist before the constructor's SetValue calls. The title defaults to an empty string
        /// until the constructor sets it.
        /// </summary>
        public static readonly DependencyProperty WindowTitleProperty = DependencyProperty.Register( "WindowTitle", 
                                                                                                     typeof( string ), 
                                                                                                     typeof( AddEditWeightMaskViewModel ), 
                                                                                                     new PropertyMetadata( string.Empty ) );
        public static readonly DependencyProperty WeightMaskProperty = DependencyProperty.Register( "WeightMask", 
                                                                                                    typeof( WeightMaskDto ), 
                                                                                                    typeof( AddEditWeightMaskViewModel ), 
                                                                                                    new PropertyMetadata( null ) );
        public static readonly DependencyProperty OkCommandProperty = DependencyProperty.Register( "OkCommand", 
                                                                                                   typeof( DelegateCommand ), 
                                                                                                   typeof( AddEditWeightMaskViewModel ), 
                                                                                                   new PropertyMetadata( null ) );
        public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register( "CancelCommand", 
                                                                                                       typeof( DelegateCommand ), 
                                                                                                       typeof( AddEditWeightMaskViewModel ), 
                                                                                                       new PropertyMetadata( null ) );

        /// <summary>
        /// Runs the checks in a fixed order: a defined type, then non-empty text, then either the
        /// Classic rules or the regular-expression rules. The first failure shows its message and
        /// returns false, so the user sees one problem per OK press.
        /// </summary>
        private bool CheckWeightMask()
        {
            _log.Debug( "Проверка валидности весовой маски: \"" + WeightMask.MaskText + "\"" );

            //Проверка типа
            if( !Enum.IsDefined( typeof( WeightMaskTypeDto ), WeightMask.Type ) )
            {
                MessageBox.Show( "Не указан тип!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                return false;
            }

            //Проверка, не пуст ли текст
            if( string.IsNullOrEmpty( WeightMask.MaskText ) )
            {
                MessageBox.Show( "Не указан текст маски!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                return false;
            }

            // Если весовая маска в классическом виде
            if( WeightMask.Type == WeightMaskTypeDto.Classic )
            {
                //Если данные маски содержат недопустимые символы
                if( !Regex.IsMatch( WeightMask.MaskText, Consts.WeightMask.RegexpPattern ) )
                {
                    MessageBox.Show( "Маска имеет недопустимые символы! Смотри правила составления весовых масок.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                    return false;
                }

                // Each array holds one entry per separate run of the letter. In "CCCWWWW", c has
                // one entry and w has one entry; in "CCWCC", c has two entries and fails the
                // single-C rule below.
                var c = GetGroups( WeightMask.MaskText, 'C' );
                var q = GetGroups( WeightMask.MaskText, 'Q' );
                var w = GetGroups( WeightMask.MaskText, 'W' );
                GetGroups( WeightMask.MaskText, 'F' );
                var n = GetGroups( WeightMask.MaskText, 'N' );
                GetGroups( WeightMask.MaskText, 'K' );

                //Обязательно должна быть группа C
                if( c.Length == 0 )
                {
                    MessageBox.Show( "Весовая маска не содержит группу символов \"C\"!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                    return false;
                }

                //Группа C не должна входить в маску больше одного раза
                if( c.Length > 1 )
                {
                    MessageBox.Show( "Группа символов \"C\" не должна входить в весовую маску больше одного раза!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                    return false;
                }
                    
                //Группа N не должна входить в маску больше одного раза
                if( n.Length > 1 )
                {
                    MessageBox.Show( "Группа символов \"N\" не должна входить в весовую маску больше одного раза!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                    return false;
                }

                //Маска должна содержать или W, или Q
                if( w.Length == 0 && q.Length == 0 )
                {
                    MessageBox.Show( "Весовая маска должна содержать одну из групп из символов: \"W\" или \"Q\"!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                    return false;
                }

                //Группа Q не должна входить в маску больше 1 раза, поскольку это на текущий момент только количество мест
                if( w.Length == 0 && q.Length > 1 )
                {
                    MessageBox.Show( "Группа из символов \"Q\" не должна входить в регулярное выражение больше одного раза!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                    return false;
                }

                //Группа W не должна входить в маску больше 1 раза, поскольку это на текущий момент только вес грузоместа
                if( w.Length > 1 && q.Length == 0 )
                {
                    MessageBox.Show( "Группа из символов \"W\" не должна входить в регулярное выражение больше одного раза!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                    return false;
                }

                //Регулярка не должна одновременно содержать и W, и Q
                if( w.Length != 0 && q.Length != 0 )
                {
                    // Taken together, the W/Q checks accept only two combinations: one W run with
                    // no Q run, or one Q run with no W run. For "CCWWQQ" both counts are 1 and
                    // this message is shown.
                    MessageBox.Show( "Регулярное выражение не может содержать одновременно группы из символов \"W\" и \"Q\"!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand );
                    return false;
                }

                //Если ни одна из выше перечисленных ошибок не прошла, значит регулярка обрабатывается весобазарщиком правильно
                if( w.Length == 1 && q.Length == 0 || w.Length == 0 && q.Length == 1 )
                    return true;

                throw new Exception( "Ошибка при проверке весовой маски в классическом виде" );
            }

            //Для регулярных выражений
            
            //Проверяем количество аналогов групп
            var codeCount = Regex.Matches(WeightMask.MaskText, @"\" + Consts.RegexpGroups.Code).Count +
                            Regex.Matches(WeightMask.MaskText, @"\" + Consts.RegexpGroups.CodeAnalogue).Count;
            // Each count adds the matches of a group constant and of its analogue constant, each
            // used as a pattern with a backslash put in front. Writing the group once in either
            // form gives a count of 1, and writing both forms gives 2.
            var weightBruttoCount = Regex.Matches(WeightMask.MaskText, @"\" + Consts.RegexpGroups.Weight).Count +
                                    Regex.Matches(WeightMask.MaskText, @"\" + Consts.RegexpGroups.WeightAnalogue).Count;
            var qtyCount = Regex.Matches(WeightMask.MaskText, @"\" + Consts.RegexpGroups.Qty).Count +
                            Regex.Matches(WeightMask.MaskText, @"\" + Consts.RegexpGroups.QtyAnalogue).Count;
            // The node group may be left out entirely; only more than one occurrence is rejected
            // below.
            var nodeCount = Regex.Matches(WeightMask.MaskText, @"\" + Consts.RegexpGroups.Node).Count +
                            Regex.Matches(WeightMask.MaskText, @"\" + Consts.RegexpGroups.NodeAnalogue).Count;

            //Маска должна содержать код клиента
            if( codeCount == 0 )
            {
                MessageBox.Show( "Регулярное выражение не содержит группу \"" + Consts.RegexpGroups.Code + "\"!", 
                                 "Ошибка", 
                                 MessageBoxButton.OK, 
                                 MessageBoxImage.Hand );
                return false;
            }

            //Группа "Код клиента" не должна входить в маску больше одного раза
            if( codeCount > 1 )
            {
                MessageBox.Show( "Группа \"" + Consts.RegexpGroups.Code + "\" не должна входить в регулярное выражение больше одного раза!", 
                                 "Ошибка", 
                                 MessageBoxButton.OK, 
                                 MessageBoxImage.Hand );
                return false;
            }

            //Группа "Штрих-код накладной" не должна входить в маску больше одного раза
            if( nodeCount > 1 )
            {
                MessageBox.Show( "Группа \"" + Consts.RegexpGroups.Node + "\" не должна входить в регулярное выражение больше одного раза!", 
                                 "Ошибка", 
                                 MessageBoxButton.OK, 
                                 MessageBoxImage.Hand );
                return false;
            }

            //Количество веса должно быть определенно ровно одним способом
            if( weightBruttoCount == 0 && qtyCount == 1 ||
                weightBruttoCount == 1 && qtyCount == 0 )
            {
            }
            else
            {
                // The empty branch above accepts exactly one weight group with no quantity group,
                // or the reverse. Reaching this branch means the counts are off, and the checks
                // below name the problem: weight 2 with quantity 0 gets the "more than once"
                // message, and weight 1 with quantity 1 gets the "both" message.
                if( weightBruttoCount == 0 && qtyCount == 0 )
                {
                    MessageBox.Show( "Регулярное выражение должно содержать одну из групп: \"" + Consts.RegexpGroups.Weight + "\" или \"" + Consts.RegexpGroups.Qty + "\"!",
                                     "Ошибка", 
                                     MessageBoxButton.OK, 
                                     MessageBoxImage.Hand );
                    return false;
                }

                //Группа "Количество мест" не должна входить в маску больше одного раза
                if( weightBruttoCount == 0 && qtyCount > 1 )
                {
                    MessageBox.Show( "Группа \"" + Consts.RegexpGroups.Qty + "\" не должна входить в регулярное выражение больше одного раза!",
                                     "Ошибка", 
                                     MessageBoxButton.OK, 
                                     MessageBoxImage.Hand );
                    return false;
                }

                //Группа "Вес брутто" не должна входить в маску больше одного раза
                if( weightBruttoCount > 1 && qtyCount == 0 )
                {
                    MessageBox.Show( "Группа \"" + Consts.RegexpGroups.Weight + "\" не должна входить в регулярное выражение больше одного раза!",
                                     "Ошибка", 
                                     MessageBoxButton.OK, 
                                     MessageBoxImage.Hand );
                    return false;
                }

                //Регулярка не должна одновременно содержать и W, и Q
                if( weightBruttoCount > 0 && qtyCount > 0 )
                {
                    MessageBox.Show( "Регулярное выражение не может содержать одновременно группы \"" + Consts.RegexpGroups.Weight + "\" и \"" + 
                                     Consts.RegexpGroups.Qty + "\"!", 
                                     "Ошибка", 
                                     MessageBoxButton.OK, 
                                     MessageBoxImage.Hand );
                    return false;
                }

                throw new Exception("Ошибка при проверке групп регулярного выражения");
            }

            //Проверка синтаксиса регулярки
            try
            {
                // Building the Regex is the syntax check, and the object is discarded. An invalid
                // pattern such as an unbalanced "(" makes the constructor throw. Because this runs
                // after the group counts, a mask with both a missing group and a syntax error
                // reports the missing group first.
                var regexp = new Regex( WeightMask.MaskText );
            }
            catch( Exception error )
            {
                _log.Debug( "Синтаксическая ошибка в регулярном выражении " + WeightMask.MaskText + ": " + error.Message );
                MessageBox.Show( "Синтаксическая ошибка в регулярном выражении " + WeightMask.MaskText + ": " + error.Message, 
                                 "Ошибка", 
                                 MessageBoxButton.OK, 
                                 MessageBoxImage.Hand );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits the text into maximal runs of one character and returns them in order; the caller
        /// uses the array length as the run count. Empty text or text without the character gives
        /// an empty array.
        /// </summary>
        private string[] GetGroups( string text, char groupChar )
        {
            var groups = new List<string>();

            // Worked example: for "CCWCC" and 'C', i=0 finds the run "CC" and jumps to i=1, then
            // i=2 is W and is skipped, and i=3 finds the second "CC". The result is two entries.
            for( int i=0; i<text.Length; i++ )
            {
                if( text[i] == groupChar )
                {
                    int j = i;
                    for( ; j < text.Length && text[j] == groupChar; j++ ) ;
                    string group = text.Substring(i, j - i);
                    groups.Add( group );
                    // Setting i to the run's last index makes the loop's i++ land on the first
                    // character after the run, so each run is taken once.
                    i = j - 1;
                }
            }

            return groups.ToArray( );
        }

        /// <summary>
        /// Nothing is closed or raised when validation fails, so the dialog stays open with the
        /// user's input intact.
        /// </summary>
        private void OnOk()
        {
            if( CheckWeightMask() == false )
                return;

            _log.Debug( "Сохранение весовой маски " + WeightMask );
            // The null-conditional call means a dialog with no CloseView subscriber does nothing
            // here instead of throwing.
            CloseView?.Invoke( this, new WindowsEventArgs { DialogResult = true } );
        }

        /// <summary>
        /// Cancel skips validation. WeightMask may hold partial edits, but the list view model
        /// reads it only when the dialog returns true.
        /// </summary>
        private void OnCancel()
        {
            _log.Debug( "Отмена добавления/редактирования весовой маски" );
            CloseView?.Invoke( this, new WindowsEventArgs { DialogResult = false } );
        }
    }
}
