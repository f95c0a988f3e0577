/*
 * Nested markup extension contract: list target property paths, compute a new value for each path,
 * format output from two target infos, and test whether a target is connected.
 */
using System.Collections.Generic;
using System.Windows;

namespace XAMLMarkupExtensions.Base
{
    internal interface INestedMarkupExtension
    {
        List<TargetPath> GetTargetPropertyPaths();

        object UpdateNewValue(TargetPath targetPath);

        object FormatOutput(TargetInfo endpoint, TargetInfo info);

        bool IsConnected(TargetInfo info);
    }
}
