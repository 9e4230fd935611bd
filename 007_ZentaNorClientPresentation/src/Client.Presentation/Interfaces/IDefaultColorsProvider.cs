/*
 * Supplies a list of default colors as unsigned 32-bit values.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Client.Presentation.Interfaces
{
    public interface IDefaultColorsProvider
    {
        List<UInt32> GetDefaultColors();
    }
}
