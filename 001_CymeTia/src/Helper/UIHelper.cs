/*
 * Searches the WPF visual tree. GetParentObject walks upward through VisualTreeHelper.GetParent,
 * while the three child searches recurse depth-first through VisualTreeHelper.GetChild. In the
 * methods that take a name, a null or empty name matches any element of the requested type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CymeTia.Helper
{
    /// <summary>
    /// UI处理合集
    /// </summary>
    public class UIHelper
    {
        /// <summary>
        /// 查找父级控件 (可根据控件名称查找，不填则为往上查找的控制控件)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // The search starts at the parent, so obj itself is never returned; the walk ends with
            // null at the root.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent != null)
            {
                // The non-short-circuit | evaluates both sides, which is harmless here because the
                // type test guards the cast.
                if (parent is T && (((T)parent).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// 查找子窗水控件 (可根据控件名称查找，不填则为第一个找到的控件)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T childItem = null;

            // The search is depth-first and pre-order: each child is tested before its own
            // subtree. A child of type T whose name does not match still has its subtree searched
            // through the else branch.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    childItem = GetChildObject<T>(child, name);

                    if (childItem != null)
                        return childItem;
                }
            }

            return null;
        }

        /// <summary>
        /// 查找子窗水控件 (可根据控件名称查找，不填则所有名称的控件)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // A matching child is added and its subtree is still searched, so matches nested
                // inside matches are collected too, in pre-order.
                if (child is T)
                {
                    if (((T)child).Name == name || string.IsNullOrEmpty(name))
                    {
                        childList.Add((T)child);
                    }
                }

                childList.AddRange(GetChildObjects<T>(child, name));
            }

            return childList;
        }

        //获取子控件
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Lazy iterator: nothing is visited until enumeration starts, and a null root yields
            // nothing. Each element of type T is yielded before its descendants.
            if (depObj != null)
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                        yield return (T)child;

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                        yield return childOfChild;
                }
        }
    }
}
