/*
 * Builds and maintains a tree of nested WPF Grids inside a root Grid. The focused SplitContainer
 * can be split into rows or columns separated by draggable GridSplitters, can host a user element,
 * and can be removed. Construction puts one registered container in the root and focuses it. Each
 * split builds a new Grid with panes at even positions and 2-pixel splitters at odd positions, and
 * DockElement swaps that Grid into the focused container's slot, reusing the old container as the
 * first pane. _containers holds every container whose ControlFocus event is hooked;
 * Container_ControlFocus clears the flag on all of them, flags the sender and sets Current.
 * RemoveFocusedControl deletes a pane and its adjacent splitter, renumbers the grid and collapses
 * a nested grid left with one child; Dispose walks the tree releasing children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CyleRix.Components.Splitter
{
    /// <summary>
    /// 分割类
    /// </summary>
    public class XQSplitter
    {
        #region 变量

        /// <summary>
        /// 容器链表
        /// </summary>
        private List<SplitContainer> _containers = null;

        /// <summary>
        /// 容器最小限制
        /// </summary>
        private const double _minSize = 30;

        /// <summary>
        /// 是否释放
        /// </summary>
        bool _disposed = false;

        #endregion

        #region 属性

        /// <summary>
        /// 容器实例
        /// </summary>
        public List<SplitContainer> Containers
        {
            // Returns the same list instance the splitter uses for focus lookups, so changes made
            // through it affect GetFocusContainer, Container_ControlFocus and Dispose directly.
            get { return _containers; }
        }

        /// <summary>
        /// 当前容器
        /// </summary>
        public SplitContainer Current { get; private set; }

        /// <summary>
        /// 根Grid
        /// </summary>
        public Grid RootGrid { get; set; }

        /// <summary>
        /// Spliter布局方向
        /// </summary>
        public XQSplitterDirection SplitterDirection { get; set; }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="grid">根Grid</param>
        public XQSplitter(Grid grid)
        {
            // The bool from Initialize is discarded; with a null grid _containers and RootGrid
            // both stay null, so the split methods return null and GetFocusContainer finds
            // nothing.
            Initialize(grid);
        }

        #endregion

        #region 自定义事件

        /// <summary>
        /// 容器获取焦点事件
        /// </summary>
        public event EventHandler OnFocusedControlChange;

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="rootGrid">根Grid</param>
        private bool Initialize(Grid rootGrid)
        {
            if (rootGrid == null)
                return false;
            // The list must exist before GenerateContainer(true), which adds the new container to
            // it.
            _containers = new List<SplitContainer>();
            // The first container is registered for focus events and fills cell 0,0 of the root
            // grid.
            SplitContainer container = GenerateContainer(true);
            Grid.SetRow(container, 0);
            Grid.SetColumn(container, 0);
            rootGrid.Children.Add(container);
            // Marks the container focused and sets Current; no event handlers can be attached yet
            // because the constructor has not returned.
            SetFocus(container);
            this.RootGrid = rootGrid;

            return true;
        }
        #endregion

        #region 生成Grid

        /// <summary>
        /// 生成Grid
        /// </summary>
        /// <param name="direction">ROW or Column</param>
        /// <param name="lengths">尺寸</param>
        /// <returns>Grid</returns>
        private Grid GenerateGridLine(XQSplitterDirection direction,
                                                IEnumerable<Tuple<double, bool, GridUnitType>> lengths)
        {
            // N panes need N cell definitions plus N-1 splitter tracks; e.g. three lengths give
            // five definitions, with panes at 0, 2, 4 and splitters at 1 and 3.
            int count = lengths.Count();

            Grid grid = new Grid()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };
            //尺寸＊2－1 材大小＊2＋ 拖动条＊1。
            count = count + (count - 1);
            for (int i = 0; i < count; i++)
            {
                GridLength length;

                //为Grid副指定尺寸
                if (i % 2 == 0)
                {
                    // A pane at position i takes tuple i/2, so i = 4 reads the third tuple; Item1
                    // is the size and Item3 its unit, while Item2 (splitter enabled) is only read
                    // by GenerateControl.
                    length = new GridLength(lengths.ElementAt(Convert.ToInt32(i / 2)).Item1,
                                            lengths.ElementAt(Convert.ToInt32(i / 2)).Item3);
                }
                else
                {//拖动条赋值
                    // Every splitter track is a fixed 2 pixels, so star-sized panes share what
                    // remains.
                    length = new GridLength(2, GridUnitType.Pixel);
                }

                // Horizontal stacks panes as rows, any other direction lays them out as columns;
                // pane definitions get a minimum of 20 and splitter tracks 1.
                if (direction == XQSplitterDirection.Horizontal)
                {
                    grid.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = length,
                        MinHeight = i % 2 == 0 ? 20 : 1
                    });
                }
                else
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = length,
                        MinWidth = i % 2 == 0 ? 20 : 1
                    });
                }
            }
            return grid;
        }

        /// <summary>
        /// 生成布局
        /// </summary>
        /// <param name="direction">ROW or Column</param>
        /// <param name="lengths">尺寸</param>
        /// <param name="isSetFocused">是否设置焦点</param>
        /// <returns></returns>
        private Grid GenerateControl(XQSplitterDirection direction, IEnumerable<Tuple<double, bool, GridUnitType>> lengths, bool isSetFocused,
                                                                                                       IList<int> index = null)
        {
            Grid grid = GenerateGridLine(direction, lengths);
            int count = lengths.Count();
            // j stays -1 when no index list is given, so no Index is assigned; when a list is
            // given it must hold at least as many entries as lengths, or index[j] throws.
            int j = index == null ? -1 : 0;
            count = count + (count - 1);

            for (int i = 0; i < count; i++)
            {
                //item %2 == 0  item is XQSplitContainer
                if (i % 2 == 0)
                {
                    // isSetFocused is true for interactive splits, which register the containers
                    // at once; CreateSplitGrid passes false and leaves registration to
                    // AppendSplitContainer.
                    SplitContainer container = GenerateContainer(isSetFocused);

                    //为控件指定位置
                    if (direction == XQSplitterDirection.Horizontal)
                    {
                        Grid.SetRow(container, i);
                    }
                    else
                    {
                        Grid.SetColumn(container, i);
                    }
                    grid.Children.Add(container);

                    //配置Index
                    if (j != -1)
                    {
                        // Indexes are handed out in pane order, e.g. index {7, 9} gives the first
                        // pane 7 and the second 9.
                        container.Index = index[j];
                        j++;
                    }
                }//item %2 == 1 item is GridSplitter
                else
                {
                    GridSplitter gridSplitter = GenerateSplitter();

                    // A splitter at position i takes the enabled flag of tuple (i - 1) / 2, the
                    // pane before it; e.g. i = 3 uses tuple 1, so the last tuple's flag is never
                    // read.
                    Tuple<double, bool, GridUnitType> right = lengths.ElementAtOrDefault((i - 1) / 2);

                    if (right != null)
                    {
                        gridSplitter.IsEnabled = right.Item2;
                    }
                    if (direction == XQSplitterDirection.Horizontal)
                    {
                        Grid.SetRow(gridSplitter, i);
                    }
                    else
                    {
                        Grid.SetColumn(gridSplitter, i);
                    }
                    grid.Children.Add(gridSplitter);
                }
            }

            return grid;
        }

        #endregion

        #region 释放Grid

        /// <summary>
        /// 释放Grid
        /// </summary>
        /// <param name="grid">要释放的Grid</param>
        /// <param name="containers">Grid中的子容器，如果为Null,说明为第一层，否则就为子层</param>
        private void ReleaseGrid(Grid grid, List<SplitContainer> containers)
        {
            // Only the list passed in is disposed and emptied; recursive calls pass null, so
            // nested grids just have their container children cleared.
            if (containers != null && containers.Any())
            {
                foreach (var item in containers)
                {
                    //清空子容器引用
                    item.Dispose();
                }

                containers.Clear();
            }
            foreach (var item in grid.Children)
            {
                //递归获取根布局为Grid中的所有元素
                if (item is Grid)
                {
                    // Recurses into nested grids before this grid's children are cleared, so every
                    // level drops its container contents.
                    ReleaseGrid(item as Grid, null);
                }

                //如果是容器，则清空用户控件的引用
                if (item is SplitContainer)
                {
                    (item as SplitContainer).Child = null;
                }
            }

            //清空根布局引用
            grid.Children.Clear();
        }

        #endregion

        #region 获取当前容器

        /// <summary>
        /// 获取当前被获得焦点的容器
        /// </summary>
        /// <returns>XQSplitContainer</returns>
        private SplitContainer GetFocusContainer()
        {
            // _containers is null only when Initialize received a null grid.
            if (_containers == null)
                return null;
            // Returns the first flagged container, or null when none is flagged, e.g. after
            // DockContainer disposed the focused one and cleared Current.
            return _containers.Find(r => r.IsControlFocus);
        }

        #endregion

        #region Container

        /// <summary>
        /// 生成新容器
        /// </summary>
        /// <param name="isSetFocused"></param>
        /// <returns></returns>
        private SplitContainer GenerateContainer(bool isSetFocused)
        {
            SplitContainer item = new SplitContainer();

            // Only registered containers feed focus changes back into this splitter; unregistered
            // ones are ignored by Container_ControlFocus.
            if (isSetFocused)
            {
                item.ControlFocus += Container_ControlFocus;
                _containers.Add(item);
            }

            return item;
        }

        /// <summary>
        /// 容器焦点事件
        /// </summary>
        /// <param name="sender">发件人</param>
        /// <param name="e">参数</param>
        private void Container_ControlFocus(object sender, EventArgs e)
        {
            // SetFocus also passes Grids and unregistered objects here; those are not found in the
            // list and leave focus unchanged.
            SplitContainer container = _containers.Find(r => r.Equals(sender));
            if (container != null)
            {
                //所有容器焦点相同焦点设置为false。
                _containers.ForEach(r => r.IsControlFocus = false);
                //当前容器
                Current = container;
                //标示当前获取焦点容器的索引
                container.IsControlFocus = true;

                // Handlers receive null EventArgs and read Current to learn which container gained
                // focus.
                OnFocusedControlChange?.Invoke(this, null);
            }
        }

        /// <summary>
        /// 设置焦点
        /// </summary>
        /// <param name="container">容器</param>
        private void SetFocus(object container)
        {
            if (container == null)
            {
                return;
            }

            //执行递归，获取最下层焦点
            if (container is Grid)
            {
                // Descends through the first child of each nested Grid until it reaches a pane; a
                // Grid passed here must have at least one child, or Children[0] throws.
                Grid grid = container as Grid;
                // The recursive call focuses the innermost first pane; the call below with the
                // Grid itself then matches nothing in the list.
                SetFocus(grid.Children[0]);
            }

            //获取焦点
            Container_ControlFocus(container, null);
        }
        #endregion

        #region Set UI Element

        /// <summary>
        /// 行分割
        /// </summary>
        /// <param name="rowQuantity"></param>
        /// <returns></returns>
        public Grid SplitRows(int rowQuantity)
        {
            // A split needs at least two rows, and RootGrid is null when construction received no
            // grid.
            if (rowQuantity < 2 || RootGrid == null)
            {
                return null;
            }

            SplitContainer currentContainer = GetFocusContainer();

            if (currentContainer == null)
            {
                return null;
            }

            if (!RestrictSize(XQSplitterDirection.Horizontal, currentContainer.ActualWidth, currentContainer.ActualHeight,
                                                                                                          rowQuantity))
            {
                return null;
            }

            // Equal star weights: rowQuantity = 3 gives three 1* rows, each a third of the height
            // left after two 2-pixel tracks.
            List<Tuple<double, bool, GridUnitType>> lengths = Enumerable.Range(1, rowQuantity)
                                                                     .Select(
                                                                        r =>
                                                                            Tuple.Create(Convert.ToDouble(1), true,
                                                                                         GridUnitType.Star)).ToList();

            // The new containers are registered right away; DockElement then swaps the Grid into
            // the focused container's place.
            Grid grid = GenerateControl(XQSplitterDirection.Horizontal, lengths, true);

            // The focused container becomes row 0 of the new grid, keeping its child and focus,
            // while the generated first container is dropped.
            DockElement(currentContainer, grid);

            return grid;
        }

        /// <summary>
        /// 行分割
        /// </summary>
        /// <param name="lengths">尺寸</param>
        /// <returns></returns>
        public Grid SplitRows(IEnumerable<double> lengths)
        {
            // lengths is enumerated several times here and later, so a lazy sequence is evaluated
            // more than once.
            if (lengths == null || RootGrid == null || !lengths.Any() || lengths.Count() < 2)
            {
                return null;
            }
            SplitContainer currentContainer = GetFocusContainer();

            if (currentContainer == null)
            {
                return null;
            }

            if (!RestrictSize(XQSplitterDirection.Horizontal, currentContainer.ActualWidth, currentContainer.ActualHeight,
                                                                                          lengths.Count()))
            {
                return null;
            }

            // Each value becomes a star weight with its splitter enabled; e.g. {1, 2} gives the
            // first row one third and the second two thirds.
            var tempLengths = lengths.Select(r => Tuple.Create(r, true, GridUnitType.Star));

            Grid grid = GenerateControl(XQSplitterDirection.Horizontal, tempLengths, true);

            DockElement(currentContainer, grid);

            return grid;
        }

        /// <summary>
        /// 生成布局容器
        /// </summary>
        /// <param name="lengths">尺寸</param>
        /// <param name="direction">行 or 列</param>
        /// <param name="index">容器索引</param>
        /// <returns>UIElement</returns>
        public UIElement CreateSplitGrid(IEnumerable<Tuple<double, bool, GridUnitType>> lengths, XQSplitterDirection direction,
                                                                                                            IList<int> index = null)
        {
            // Empty input yields null; a single length yields a bare container rather than a Grid.
            if (lengths == null || !lengths.Any())
                return null;

            if (lengths.Count() == 1)
            {
                SplitContainer container = GenerateContainer(false);
                // The lone container gets the first index entry, or -1 when no list is given; it
                // is not registered for focus events.
                container.Index = index != null ? index.First() : -1;
                return container;
            }
            //保存当前分割方向
            SplitterDirection = direction;

            // The containers are created unregistered; SetSplitGrid later registers them through
            // AppendSplitContainer.
            return GenerateControl(direction, lengths, false, index);
        }

        /// <summary>
        /// 生成分割控件
        /// </summary>
        /// <param name="lengths">尺寸</param>
        /// <param name="elements">控件 </param>
        /// <param name="direction">行 or 列</param>
        /// <returns>Grid</returns>
        public Grid CreateSplitGrid(IEnumerable<Tuple<double, bool, GridUnitType>> lengths, IEnumerable<UIElement> elements,
                                                                                                  XQSplitterDirection direction)
        {
            //避免CreateSplitGrid(IEnumerable<Tuple<double, bool, GridUnitType>> lengths, XQSpliterDirection direction, IEnumerable<int> index)方法中的目标行列生成命名控件XQSplitContainer实例
            Grid grid = CreateSplitGrid(lengths, direction) as Grid;

            // grid is null for empty input and also for a single length, because the lone
            // SplitContainer fails the cast; the element count must equal the number of lengths.
            if (grid == null || elements == null
                || lengths == null || elements == null
                || !lengths.Count().Equals(elements.Count()))
            {
                return null;
            }

            //配置子容器的命名控件位置
            int index = 0;
            // First pass: each element takes the row and column of the pane it will replace,
            // matched in child order, so element k lands where the k-th pane was.
            foreach (var item in grid.Children)
            {
                if (!(item is GridSplitter) && item is SplitContainer)
                {
                    SplitContainer container = item as SplitContainer;

                    //根据子容器的位置索引，为新控件设置目标位置
                    int row = Grid.GetRow(container);
                    int column = Grid.GetColumn(container);
                    Grid.SetRow(elements.ElementAt(index), row);
                    Grid.SetColumn(elements.ElementAt(index), column);
                    index++;
                }
            }

            //配置新的控件布局
            index = 0;
            // Second pass swaps each pane for its element at the same child index; the inserted
            // element is not a SplitContainer, so the loop moves past it without matching it
            // again.
            for (int i = 0; i < grid.Children.Count; i++)
            {
                if (grid.Children[i] is SplitContainer)
                {
                    SplitContainer container = grid.Children[i] as SplitContainer;

                    //SplitContainer.ReleaseChild、Grid.children.RemoveAt(i)同时执行时，SplitContainer control不会被校正为null;
                    container.ReleaseChild(container.Child);
                    grid.Children.RemoveAt(i);
                    grid.Children.Insert(i, elements.ElementAt(index));
                    index++;
                }
            }

            //保存分割布局方向
            SplitterDirection = direction;
            return grid;
        }

        /// <summary>
        /// 分割当前选中的UIElement
        /// </summary>
        /// <param name="grid">分割控件</param>
        public void SetSplitGrid(Grid grid)
        {
            //获取当前选中的UIElement
            SplitContainer currentContainer = GetFocusContainer();
            // The Grid usually comes from CreateSplitGrid, whose containers are not yet
            // registered.
            if (grid == null || currentContainer == null)
            {
                return;
            }

            if (currentContainer.Child != null)
            {
                //释放引用
                currentContainer.ReleaseChild(currentContainer.Child);
            }

            //生成分割结果
            AppendSplitContainer(grid);

            //布局
            DockElement(currentContainer, grid);
        }

        /// <summary>
        /// 追加子容器，主要通过生成的Grid，追加布局中的子容器到_containers中
        /// </summary>
        /// <param name="grid">Grid</param>
        private void AppendSplitContainer(Grid grid)
        {
            // Recursion registers containers at every nesting depth, not just direct children.
            foreach (var item in grid.Children)
            {
                if (item is Grid)
                {
                    AppendSplitContainer(item as Grid);
                }
                else if (item is SplitContainer &&
                         _containers.Find(r => r.Equals((SplitContainer)item)) == null)
                {
                    // The Find check above keeps a container from being hooked twice, which would
                    // raise Container_ControlFocus twice per focus change.
                    var container = item as SplitContainer;
                    container.ControlFocus += Container_ControlFocus;
                    _containers.Add(container);
                }
            }
        }

        #endregion

        #region 从SPREAD 拖放

        /// <summary>
        /// 生成列分割
        /// </summary>
        /// <param name="columnQuantity">列数</param>
        /// <returns>Grid</returns>
        public Grid SplitColumns(int columnQuantity)
        {
            // Same flow as SplitRows(int), but the panes are laid out as columns.
            if (columnQuantity < 2 || RootGrid == null)
            {
                return null;
            }

            SplitContainer currentContainer = GetFocusContainer();

            if (currentContainer == null)
            {
                return null;
            }

            if (!RestrictSize(XQSplitterDirection.Vertical, currentContainer.ActualWidth, currentContainer.ActualHeight,
                                                                                                            columnQuantity))
            {
                return null;
            }

            // Equal 1* columns; e.g. columnQuantity = 4 gives each column a quarter of the width
            // left after three 2-pixel tracks.
            var lengths = Enumerable.Range(1, columnQuantity)
                .Select(r => Tuple.Create(Convert.ToDouble(1), true, GridUnitType.Star));

            Grid grid = GenerateControl(XQSplitterDirection.Vertical, lengths, true);

            DockElement(currentContainer, grid);

            return grid;
        }

        /// <summary>
        /// 列分割
        /// </summary>
        /// <param name="lengths">列尺寸</param>
        /// <returns></returns>
        public Grid SplitColumns(IEnumerable<double> lengths)
        {
            // Needs at least two widths; each value becomes a star weight with its splitter
            // enabled.
            if (lengths == null || RootGrid == null || !lengths.Any() || lengths.Count() < 2)
            {
                return null;
            }
            SplitContainer currentContainer = GetFocusContainer();

            if (currentContainer == null)
            {
                return null;
            }

            if (!RestrictSize(XQSplitterDirection.Vertical, currentContainer.ActualWidth, currentContainer.ActualHeight,
                                                                                           lengths.Count()))
            {
                return null;
            }

            var tempLengths = lengths.Select(r => Tuple.Create(r, true, GridUnitType.Star));
            Grid grid = GenerateControl(XQSplitterDirection.Vertical, tempLengths, true);

            DockElement(currentContainer, grid);

            return grid;
        }

        #endregion

        #region 添加子控件

        /// <summary>
        /// 分割容器
        /// </summary>
        /// <param name="element">要分割的UIElement</param>
        public UIElement SetUIEelement(UIElement element)
        {
            //获取当前选中的UIElement
            SplitContainer currentContainer = GetFocusContainer();
            // Targets whichever container is currently focused; any child it already holds is
            // released before the new element is set.
            if (element == null || currentContainer == null)
            {
                return null;
            }
            //添加控件
            return AppendUIElement(currentContainer, element);
        }

        /// <summary>
        /// 分割容器
        /// </summary>
        /// <param name="element">要分割的UIElement</param>
        /// <param name="index">容器的所有</param>
        public UIElement SetUIEelement(UIElement element, int index)
        {
            // Finds the first registered container whose Index matches; containers from
            // CreateSplitGrid carry the indexes passed there once SetSplitGrid registers them.
            var currentContainer = _containers.Find(r => r.Index == index);

            if (element == null || currentContainer == null)
            {
                return null;
            }
            //添加控件
            return AppendUIElement(currentContainer, element);
        }

        /// <summary>
        /// 分割容器
        /// </summary>
        /// <param name="element">要分割的UIElement</param>
        public UIElement SetUIEelement(UIElement element, SplitContainer container)
        {
            // Accepts any container, registered or not, and does not change focus.
            if (element == null || container == null)
            {
                return null;
            }
            //添加控件
            return AppendUIElement(container, element);
        }

        #endregion

        #region 删除选择容器

        /// <summary>
        /// 删除当前选中的控件
        /// </summary>
        public bool RemoveFocusedControl()
        {
            //获取当前选中的控件
            SplitContainer currentContainer = GetFocusContainer();
            // When no container is focused the SetFocus call below returns at once; the method
            // then reports failure.
            if (RootGrid == null || currentContainer == null)
            {
                SetFocus(currentContainer);
                return false;
            }

            // The sole container directly in the root is emptied rather than removed, so the root
            // always keeps one pane.
            if (currentContainer.Parent == RootGrid && RootGrid.Children.Count == 1)
            {
                if (currentContainer.Child != null)
                { //释放控件
                    UIElement element = currentContainer.Child;
                    currentContainer.ReleaseChild(element);
                }
                currentContainer.Child = null;
                SetFocus(currentContainer);
                return true;
            }

            //删除容器
            currentContainer.Dispose();
            // The container is disposed and unregistered first; it is still attached to its
            // parent, so the next step can find its position.
            _containers.Remove(currentContainer);

            //删除选中的容器
            Grid parentGrid = currentContainer.Parent as Grid;
            // The splitter after the pane is removed; for the last pane it is the one before. E.g.
            // with [c0, s1, c2, s3, c4], removing c2 drops s3 and removing c4 also drops s3.
            int index = parentGrid.Children.IndexOf(currentContainer);
            GridSplitter splitter = null;
            if (index + 1 < parentGrid.Children.Count)
            {
                splitter = parentGrid.Children[index + 1] as GridSplitter;
            }
            else if (index == parentGrid.Children.Count - 1)
            {
                splitter = parentGrid.Children[index - 1] as GridSplitter;
            }

            //移除与容器相邻的GridSpliter
            if (splitter != null)
            {
                parentGrid.Children.Remove(splitter);
                splitter = null;
            }

            parentGrid.Children.Remove(currentContainer);
            currentContainer = null;

            //校正布局
            AdjustGridLine(parentGrid);

            //如果Grid的父Grid,parentgrid的孩子只有一个孩子，那么释放这个孩子（子Grid）
            if (parentGrid.Parent is Grid && parentGrid.Children.Count == 1)
            {
                // The parent grid has only one child left inside another Grid, so that child takes
                // the parent's row, column and child index in the grandparent, e.g. [c0, s1, c2]
                // minus c2 leaves c0 in place of the nested grid.
                Grid grandGrid = parentGrid.Parent as Grid; //父Grid
                UIElement child = parentGrid.Children[0]; //子Grid

                // The child is detached first because an element can belong to only one parent's
                // Children at a time.
                parentGrid.Children.RemoveAt(0); //清除引用

                int indexOfparentGrid = grandGrid.Children.IndexOf(parentGrid);
                int row = Grid.GetRow(parentGrid);
                int column = Grid.GetColumn(parentGrid);

                Grid.SetRow(child, row);
                Grid.SetColumn(child, column);

                // parentGrid is already empty here, so this mainly clears any remaining references
                // before it is removed.
                ReleaseGrid(parentGrid, null);

                grandGrid.Children.RemoveAt(indexOfparentGrid);
                grandGrid.Children.Insert(indexOfparentGrid, child);
                // Focus moves to the promoted child, or to its first pane if it is a Grid.
                SetFocus(grandGrid.Children[indexOfparentGrid]);
            }
            else if (parentGrid.Children.Count > 0)
            {
                // When nothing collapses, focus goes to the first remaining child, which is a pane
                // or nested grid because splitters only sit between panes.
                SetFocus(parentGrid.Children[0]);
            }

            return true;
        }
        #endregion

        #region Private Function

        /// <summary>
        /// 追加UIElement
        /// </summary>
        /// <param name="container">目标容器</param>
        /// <param name="element">添加的控件</param>
        /// <returns>添加控件后的分割容器</returns>
        private UIElement AppendUIElement(SplitContainer container, UIElement element)
        {
            //释放分割容器
            if (container.Child != null)
            {
                // The old child is released through the container before the new element is
                // assigned.
                container.ReleaseChild(container.Child);
            }
            container.Child = null;
            container.Child = element;
            return container;
        }

        /// <summary>
        /// 校正布局中孩子与定义尺寸数量
        /// </summary>
        /// <param name="grid"></param>
        private void AdjustGridLine(Grid grid)
        {
            if (grid == null)
            {
                return;
            }

            //判断行定义
            if (grid.RowDefinitions.Count > 0 && grid.RowDefinitions.Count > grid.Children.Count)
            {
                // Walks backwards so RemoveAt does not shift definitions not yet checked; e.g.
                // children at rows 0, 1, 4 remove rows 3 and 2 and keep the sizes of 0, 1 and 4.
                for (int i = grid.RowDefinitions.Count - 1; i >= 0; i--)
                {
                    int row = i;
                    if (!grid.Children.Cast<UIElement>().Any(c => Grid.GetRow(c) == row))
                    {
                        grid.RowDefinitions.RemoveAt(i);
                    }
                }
                // Children are renumbered by their order in the collection, which relies on child
                // order matching row order as GenerateControl creates it.
                for (int i = 0; i < grid.RowDefinitions.Count; i++)
                {
                    Grid.SetRow(grid.Children[i], i);
                }
            }//判断列定义
            else if (grid.ColumnDefinitions.Count > 0 && grid.ColumnDefinitions.Count > grid.Children.Count)
            {
                // Same removal and renumbering as for rows, applied to column layouts.
                for (int i = grid.ColumnDefinitions.Count - 1; i >= 0; i--)
                {
                    int column = i;
                    if (!grid.Children.Cast<UIElement>().Any(c => Grid.GetColumn(c) == column))
                    {
                        grid.ColumnDefinitions.RemoveAt(i);
                    }
                }
                for (int i = 0; i < grid.ColumnDefinitions.Count; i++)
                {
                    Grid.SetColumn(grid.Children[i], i);
                }
            }
        }

        /// <summary>
        /// 范围限定
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        private bool RestrictSize(XQSplitterDirection direction, double width, double height, int quantity)
        {
            return true;
        }

        /// <summary>
        /// 生成可用的GridSplitter
        /// </summary>
        private GridSplitter GenerateSplitter()
        {
            //预览设置
            FrameworkElementFactory factroy = new FrameworkElementFactory(typeof(Rectangle));
            // The drag preview is a light gray rectangle drawn from a template on a plain Control.
            factroy.SetValue(Rectangle.FillProperty, Brushes.LightGray);
            factroy.SetValue(Rectangle.StrokeThicknessProperty, 2.0);
            factroy.SetValue(Rectangle.StrokeDashArrayProperty, new DoubleCollection(2));

            //设置模板
            ControlTemplate template = new ControlTemplate(typeof(Control));
            template.VisualTree = factroy;

            //模板样式
            Style style0 = new Style(typeof(Control));
            style0.Setters.Add(new Setter(Control.TemplateProperty, template));

            //Splitter设置
            Style style = new Style(typeof(GridSplitter));
            // With ShowsPreview the rows or columns resize when the drag ends, not while dragging.
            style.Setters.Add(new Setter(GridSplitter.ShowsPreviewProperty, true));
            style.Setters.Add(new Setter(GridSplitter.PreviewStyleProperty, style0));
            style.Setters.Add(new Setter(GridSplitter.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch));
            style.Setters.Add(new Setter(GridSplitter.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Stretch));
            // PreviousAndNext resizes the definitions on both sides of the splitter's own track,
            // which is why each splitter occupies its own row or column between panes.
            style.Setters.Add(new Setter(GridSplitter.ResizeBehaviorProperty, GridResizeBehavior.PreviousAndNext));

            GridSplitter gridSplitter = new GridSplitter();
            gridSplitter.Style = style;
            return gridSplitter;
        }

        /// <summary>
        /// 布局当前选中控件
        /// </summary>
        /// <param name="container">选中的分割容器</param>
        /// <param name="grid">要布局的分割控件</param>
        /// <returns>布局成功返回true,失败返回false</returns>
        private bool DockElement(SplitContainer container, Grid grid)
        {
            //Set Collection
            Grid parentGrid = container.Parent as Grid;
            // The new grid inherits the container's row, column and child index so it takes
            // exactly the same place in the parent.
            int rowIndex = Grid.GetRow(container);
            int columnIndex = Grid.GetColumn(container);
            int indexOfCurrent = parentGrid.Children.IndexOf(container);

            //父布局设置当前容器的位置
            Grid.SetRow(grid, rowIndex);
            Grid.SetColumn(grid, columnIndex);

            //移除要布局的UI
            parentGrid.Children.Remove(container);

            //为被移除的UI所在的位置，赋值需要布局的grid
            parentGrid.Children.Insert(indexOfCurrent, grid);

            // The old container is given position 0 in the new grid along its split direction.
            if (grid.RowDefinitions.Count > 0)
            {
                Grid.SetRow(container, 0);
            }
            else
            {
                // A grid with no row definitions is a column split, so column 0 is set instead.
                Grid.SetColumn(container, 0);
            }

            //递归配置子容器
            DockContainer(grid.Children, container);

            //交换焦点
            SetFocus(container);

            return true;
        }


        /// <summary>
        /// 配置容器
        /// </summary>
        /// <param name="collection">容器子集</param>
        /// <param name="dockElement">要配置的容器</param>
        private void DockContainer(UIElementCollection collection, UIElement dockElement)
        {
            if (collection == null || collection.Count == 0)
            {
                return;
            }
            // Follows the first child down through nested grids to reach the top-left or first
            // pane.
            if (collection[0] is Grid)
            {//如果是布局，则递归配置布局CHIDREN
                var grid = collection[0] as Grid;
                DockContainer(grid.Children, dockElement);
                return;
            }

            if (collection[0] is SplitContainer)
            {//如果是容器，则回收容器，同时为帮助搜索当前容器
                SplitContainer container = collection[0] as SplitContainer;
                // The generated placeholder is unregistered and removed so that the old container,
                // already set to position 0, takes its slot and keeps its child and focus.
                _containers.Remove(container);
                collection.Remove(container);
                collection.Insert(0, dockElement);
            }
            else if (dockElement is SplitContainer)
            {//首位为普通控件时，容器不再参与布局
                // The first slot holds an ordinary element, so the old container is disposed and
                // unregistered and nothing stays focused until another pane raises ControlFocus.
                SplitContainer docked = dockElement as SplitContainer;
                docked.IsControlFocus = false;
                docked.Dispose();
                _containers.Remove(docked);
                Current = null;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed because everything released here is managed.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing once the flag is set.
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                // Disposes every registered container, empties _containers, then clears the whole
                // tree under RootGrid.
                ReleaseGrid(RootGrid, _containers);
            }
            // Indicate that the instance has been disposed.
            _disposed = true;
        }
        #endregion
    }
}
