/*
 * Runs every non-system strategy through the strategy manager in auto-test mode from one shared
 * instance and counts how many were started. ExecuteAllTestStrategies reads the ID list, clones
 * each strategy only to check its type, executes the rest with ExecuteBy.AutoTest, and leaves the
 * total in AutoExecuteCount for progress display.
 */
using System;
using System.Collections.Generic;
using BrideMex.Common;
using BrideMex.Common.Enums;

namespace JalriLia.AutoTest
{
    /// <summary>
    /// 策略自动化测试类
    /// 负责执行一键自动测试所有策略的功能
    /// </summary>
    internal class AutoTest
    {
        /// <summary>
        /// Reset to zero at the start of each run and raised once per strategy actually executed;
        /// system strategies are not counted.
        /// </summary>
        private int _autoExecuteCount;

        /// <summary>
        /// 静态属性，获取AutoTest类的单例实例
        /// 使用Lazy<T>确保线程安全的延迟初始化
        /// </summary>
        public static AutoTest AutoTestManager
        {
            get { return _lazyAutoTestManager.Value; }
        }

        /// <summary>
        /// 获取当前已自动执行的策略数量
        /// 用于进度条控制及策略测试进度
        /// </summary>
        public int AutoExecuteCount
        {
            get { return _autoExecuteCount; }
        }

        /// <summary>
        /// 执行所有非系统类型策略的测试
        /// 遍历所有策略，跳过系统策略后执行并计数
        /// </summary>
        public void ExecuteAllTestStrategies()
        {
            // 获取存储的策略ID列表
            List<string> strategyIDs = JalriLia.Instance.GetStrategyIDList();

            // 重置计数器
            _autoExecuteCount = 0;

            // 循环执行非系统类别的策略并计数
            foreach (string strategyID in strategyIDs)
            {
                // A missing clone (null) is treated as non-system, so that ID is still executed.
                if (!IsSystemStrategy(JalriLia.Instance.GetClonedStrategy(strategyID)))
                {
                    JalriLia.Instance.Execute(strategyID, ExecuteBy.AutoTest);
                    // With IDs A, B and C where B is a system strategy, the count ends at 2.
                    _autoExecuteCount++;
                }
            }
        }

        /// <summary>
        /// 私有构造函数，防止外部直接实例化
        /// </summary>
        private AutoTest()
        {
        }

        /// <summary>
        /// 判断策略是否属于系统类型
        /// </summary>
        /// <param name="strategy">待判断的策略对象</param>
        /// <returns>true表示系统策略，false表示用户策略</returns>
        private bool IsSystemStrategy(XSTradeStrategy strategy)
        {
            if (strategy != null && strategy.Type == StrategyType.System)
            {
                return true;
            }

            return false;
        }

        // 使用Lazy<T>实现线程安全的延迟初始化单例
        private static readonly Lazy<AutoTest> _lazyAutoTestManager = new Lazy<AutoTest>(() =>
            new AutoTest());
    }
}
