/*
 * Tracks which column title of a sortable list is active and in which direction, and turns that
 * state into a stream of comparers. Titles are either created by Append or adopted from an
 * existing list by Attach. Each title gets a command that routes its clicks into the manager's
 * Click, which moves the active title and its direction. Every Direction assignment goes through a
 * subject, and ComparerSequence maps it to the default comparer, the current title's comparer or
 * its reverse. Attach returns a disposable that unbinds the commands and resets titles and
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common.Enums;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;

namespace CyleRix.StrategyProfit.ViewModel
{
    public class SortableTitleManager<T>
    {
        #region Field
        private SortDirection _direction = SortDirection.None;
        /// <summary>
        /// Emits on every assignment to Direction, including repeats of the same value.
        /// </summary>
        private System.Reactive.Subjects.Subject<SortDirection> _directionSequence = new System.Reactive.Subjects.Subject<SortDirection>();
        private ISortableTitle<T> _currentTitle = null;
        private List<ISortableTitle<T>> _titles = new List<ISortableTitle<T>>();
        private Comparer<T> _defaultComparer;
        #endregion Field

        #region Property
        private SortDirection Direction
        {
            set
            {
                _direction = value;
                _directionSequence.OnNext(value);

            }
            get
            {
                return _direction;
            }

        }

        public string PropertyName => _currentTitle?.PropertyName;

        public IObservable<Comparer<T>> ComparerSequence
        {
            get
            {
                // Each read builds a new sequence that starts with the direction at the moment of
                // the read, then follows every later change. _currentTitle is looked up as each
                // direction is mapped, so it reflects the active title at that moment.
                return _directionSequence
                    .StartWith(_direction)
                    .Select(direction =>
                    {
                        switch (direction)
                        {
                            case SortDirection.None:
                                return _defaultComparer;
                            case SortDirection.Ascending:
                                return _currentTitle.Comparer;
                            case SortDirection.Descending:
                                return _currentTitle.ReverseComparer;
                            default:
                                return null;
                        }
                    });
            }
        }

        #endregion Property
        public SortableTitleManager(Comparer<T> defaultComparer = null)
        {
            // Without a supplied comparer, the fallback ranks every pair as equal, so the None
            // state imposes no order.
            _defaultComparer =  defaultComparer ?? Comparer<T>.Create((l, r) => 0);
        }


        /// <summary>
        /// Clicking the active title advances its direction with NextEnum. Clicking another title
        /// clears the old one to None and starts the new one at the successor of
        /// default(SortDirection).
        /// </summary>
        void Click(ISortableTitle<T> title)
        {
            if (_currentTitle == title)
            {
                Direction = Direction.NextEnum();
                title.Direction = Direction;
                
            }
            else
            {
                var backupTitle = _currentTitle;

                // _currentTitle must be set before Direction below, because assigning Direction
                // emits at once and ComparerSequence reads _currentTitle to pick the comparer.
                _currentTitle = title;

                if (backupTitle != null)
                {
                    backupTitle.Direction = SortDirection.None;
                }   

                var nextDirection = default(SortDirection).NextEnum();

                _currentTitle.Direction = nextDirection;

                Direction = nextDirection;


            }
        }

        public ISortableTitle<T> Append(Comparer<T> comparer)
        {
            return Append(string.Empty, string.Empty, comparer);
        }

        public ISortableTitle<T> Append(string propertyName, string headerName, Comparer<T> comparer)
        {
            // The descending comparer comes from the Reverse extension applied to the given
            // comparer.
            return Append(propertyName, headerName, comparer, comparer.Reverse());

        }
       
        public ISortableTitle<T> Append(string propertyName, string headerName, Comparer<T> comparer, Comparer<T> reverseComparer)
        {
            var title = new SortableTitle<T>(propertyName
                                                 , headerName
                                                 , comparer
                                                 , reverseComparer);
           
            // The command's closure captures both the title and this manager; the true argument
            // asks RelayCommand to keep that target alive.
            title.ChangeSortDirectionCommand = new RelayCommand(() => Click(title), true);

            _titles.Add(title);

            
            return title;
        }

       
        /// <summary>
        /// Replaces the tracked title list rather than extending it, so titles from earlier Append
        /// calls are no longer tracked, although their commands still call Click.
        /// </summary>
        public IDisposable Attach(IList<SortableTitle<T>> titleList)
        {
            var disposer = new CompositeDisposable();

            Disposable.Create(() =>
            {
                // Assigning None here pushes the default comparer to current subscribers.
                Direction = SortDirection.None;
                _currentTitle = null;
            })
            .DisposeBy(disposer);

            titleList.Foreach(title =>
            {
               
                title.ChangeSortDirectionCommand = new RelayCommand(() => Click(title), true);
                Disposable.Create(() => title.ChangeSortDirectionCommand = null)
                .DisposeBy(disposer);
            });

            // ToList copies the references, so later additions to or removals from titleList do
            // not reach _titles.
            _titles = titleList.Select(i => (ISortableTitle<T>)i)
                           .ToList();
            
            Disposable.Create(() =>
            {
                _titles.ForEach(i => i.Direction = SortDirection.None);
                _titles.Clear();
            })
            .DisposeBy(disposer);


            return disposer;
        }

    }

    /// <summary>
    /// Holds one title's names and its ascending and descending comparers, and raises change
    /// notifications for Direction and IsVisible.
    /// </summary>
    public class SortableTitle<T>  : ObservableObject, 
                                     ISortableTitle<T>
    {
        #region Field
        private SortDirection _direction = SortDirection.None;
        private bool _isVisible = true;
        #endregion Field

        #region Property
        public SortDirection Direction
        {
            set
            {
                // ObservableObject.Set raises PropertyChanged only when the value actually
                // changes.
                Set(ref _direction, value);
            }
            get
            {
                return _direction;
            }
            
        }

        public RelayCommand ChangeSortDirectionCommand { set; get; }
        
        public bool IsVisible
        {
            set
            {
                Set(ref _isVisible, value);
            }
            get
            {
                return _isVisible;
            }

        }

        public string HeaderName { private set; get; }

        public Comparer<T> Comparer { private set; get; }

        public Comparer<T> ReverseComparer { private set; get; }

        public string PropertyName { private set; get; }
        #endregion Property

        public SortableTitle(Comparer<T> comparer)
        {
        }

        /// <summary>
        /// Delegates to the four-argument constructor, using the comparer's Reverse as the
        /// descending order.
        /// </summary>
        public SortableTitle(string propertyName
                             , string headerName
                             , Comparer<T> comparer)
        : this(propertyName
               , headerName
               , comparer
               , comparer.Reverse())
        { }

        public SortableTitle(string propertyName
                                 , string headerName
                                 , Comparer<T> comparer
                                 , Comparer<T> reverseComparer)
           
        {
            PropertyName = propertyName;

            HeaderName = headerName;
            Comparer = comparer;
            
            ReverseComparer = reverseComparer;
        }


    }


}
