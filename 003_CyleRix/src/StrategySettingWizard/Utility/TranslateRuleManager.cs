/*
 * Holds pairs of mapping rules between a left and a right object, both supplied by getter
 * delegates. Forward runs every forward rule with left as source and right as target; Backward
 * runs the backward rules the other way. The getters are called again for each rule, so an object
 * replaced by one rule is what the next rule receives.
 */
using System;
using System.Collections.Generic;

namespace CyleRix.StrategySettingWizard.Utility
{
    /// <summary>
    /// 用來管理複數個TranslateRule，任一Translaterule可執行全部映射規則
    /// </summary>
    /// <typeparam name="TLeft"></typeparam>
    /// <typeparam name="TRight"></typeparam>
    public class TranslateRuleManager<TLeft, TRight> : IDisposable
    {
        /// <summary>
        /// Getters, not stored objects, so each call sees whatever the owner currently holds.
        /// </summary>
        private Func<TLeft> _leftGetter;
        private Func<TRight> _rightGetter;

        public delegate void FowardHandler(TLeft from, TRight to);
        public delegate void BackHandler(TRight from, TLeft to);
        List<FowardHandler> _forwardRules = new List<FowardHandler>();
        List<BackHandler> _backwardRules = new List<BackHandler>();

        public TranslateRuleManager(Func<TLeft> leftGetter, Func<TRight> rightGetter)
        {
            _leftGetter = leftGetter;
            _rightGetter = rightGetter;
        }

        public void Dispose()
        {
            _leftGetter = null;
            _rightGetter = null;
            _forwardRules = null;
            _rightGetter = null;
        }

        /// <summary>
        /// Both lists grow together, so the forward and backward rules at the same position form a
        /// pair.
        /// </summary>
        public void AddRule(FowardHandler forward, BackHandler backward)
        {
            _forwardRules.Add(forward);
            _backwardRules.Add(backward);
        }

        /// <summary>
        /// 執行全部映射規則，依照左 (Left, TLeft) -> 右 (Right, TRight) 的方向
        /// left的值將會覆蓋right的值
        /// </summary>
        public void Forward()
        {
            foreach(var rule in _forwardRules)
            {
                // Rules run in the order they were added, each with freshly fetched values.
                rule(_leftGetter(), _rightGetter());
            }
        }

        /// <summary>
        /// 執行全部映射規則，依照右 (Right, TRight) -> 左 (Left, TLeft) 的方向
        /// right的值將會覆蓋left的值
        /// </summary>
        public void Backward()
        {
            foreach(var rule in _backwardRules)
            {
                // The backward rules run in the same added order, from right to left.
                rule(_rightGetter(), _leftGetter());
            }
        }

        /// <summary>
        /// Each read calls the getter again, so it reflects the owner's current object.
        /// </summary>
        public TLeft Left
        {
            get { return _leftGetter(); }
        }

        public TRight Right
        {
            get { return _rightGetter(); }
        }
    }
}
