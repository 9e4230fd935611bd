/*
 * Read-only grouping of the CPU, RAM and hard drive information models.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IEnvironmentInformation
{
    CPUInformation CPU { get; }
    RamInformation RAM { get; }
    HardDriveInformation HDD { get; }
}
