/*
 * One readable and writable flag, InterceptExcelShareAction.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IAttachMatchSettings
	{
		bool InterceptExcelShareAction { get; set; }
    }
}
