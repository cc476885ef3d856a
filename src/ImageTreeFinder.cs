/*
 * Searches the WPF visual tree through VisualTreeHelper, walking up from an element to an ancestor
 * or down through its children. The downward searches share one order: a child is tested before
 * its own subtree, and children are visited by index, giving a depth-first pre-order walk. The
 * small internal helpers wrap the VisualTreeHelper and FrameworkElement calls that these searches
 * use.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

using System.Windows.Media;

public static class ImageTreeFinder
{
    /// <summary>
    /// Walks up one parent at a time by recursion and returns the nearest ancestor of type T; when
    /// the root is passed without a match, the parent is null and null is returned.
    /// </summary>
    public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
    {
        DependencyObject dependencyObject = GetParentElement(element);
        while (true)
        {
            if (dependencyObject is T || dependencyObject == null)
            {
                return dependencyObject as T;
            }

            return FindAncestor<T>(dependencyObject);
        }
    }
    /// <summary>
    /// Returns the first match in pre-order, so a child of type T wins over anything nested deeper
    /// or under a later sibling; null is returned when the element is null or nothing matches.
    /// </summary>
    public static T FindFirstDescendant<T>(DependencyObject element) where T : Visual
    {
        if (element != null)
        {
            for (int index = 0; index < GetChildCount(element); index++)
            {
                DependencyObject dependencyObject = GetChildAt(element, index);
                if (dependencyObject is T)
                {
                    return (T)dependencyObject;
                }

                // The loop returns on its first item, which takes just the earliest match from the
                // lazy enumeration of this child's subtree.
                foreach (T item in EnumerateDescendants<T>(dependencyObject))
                {
                    return item;
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Uses the same pre-order search as FindFirstDescendant, but an element counts only if its
    /// Name equals the given name with ordinal, case-sensitive string comparison.
    /// </summary>
    public static T FindNamedElement<T>(DependencyObject element, string name) where T : FrameworkElement
    {
        if (element != null)
        {
            for (int index = 0; index < GetChildCount(element); index++)
            {
                DependencyObject dependencyObject = GetChildAt(element, index);
                if (dependencyObject is T && NameEquals(GetElementName((FrameworkElement)(T)(object)dependencyObject), name))
                {
                    return (T)dependencyObject;
                }

                foreach (T item in EnumerateDescendants<T>(dependencyObject))
                {
                    if (NameEquals(GetElementName((FrameworkElement)(T)(object)item), name))
                    {
                        return item;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Yields matches lazily in pre-order, going into each child's subtree right after that child,
    /// so the tree is only walked as far as the caller enumerates.
    /// </summary>
    public static IEnumerable<T> EnumerateDescendants<T>(DependencyObject element) where T : DependencyObject
    {
        if (element != null)
        {
            for (int index = 0; index < GetChildCount(element); index++)
            {
                DependencyObject dependencyObject = GetChildAt(element, index);
                if (dependencyObject is T)
                {
                    yield return (T)(object)dependencyObject;
                }

                foreach (T item in EnumerateDescendants<T>(dependencyObject))
                {
                    yield return item;
                }
            }
        }
    }


    internal static DependencyObject GetParentElement(DependencyObject element)
    {
        return VisualTreeHelper.GetParent(element);
    }

    internal static DependencyObject GetChildAt(DependencyObject element, int index)
    {
        return VisualTreeHelper.GetChild(element, index);
    }

    internal static bool MoveNextItem(System.Collections.IEnumerator enumerator)
    {
        return enumerator.MoveNext();
    }

    internal static void DisposeItem(IDisposable disposable)
    {
        disposable.Dispose();
    }

    internal static int GetChildCount(DependencyObject element)
    {
        return VisualTreeHelper.GetChildrenCount(element);
    }

    internal static string GetElementName(FrameworkElement element)
    {
        return element.Name;
    }

    internal static bool NameEquals(string first, string second)
    {
        return first.Equals(second);
    }
}
