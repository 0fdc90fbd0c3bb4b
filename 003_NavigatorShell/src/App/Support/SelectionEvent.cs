/*
 * Two plain data holders, each pairing a mapper object with a Windows Forms control and a Guid
 * identifier.
 */
using System;

using Shared;

namespace App.Support
{
    internal class WindowMessageBinding
    {
        internal WindowMessageMod MessageMapper;
        internal System.Windows.Forms.Control TargetControl;
        internal Guid Identifier;
    }
    internal class WindowMapping
    {
        internal WindowMapMod Mapper;
        internal System.Windows.Forms.Control TargetControl;
        internal Guid Identifier;
    }
}
