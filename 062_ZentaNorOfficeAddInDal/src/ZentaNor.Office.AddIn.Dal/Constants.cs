/*
 * Collects the values DalModule uses to name its two restart policies and to set Order, RetryCount
 * and WaitForServiceRunDelay on their call handlers by property name.
 */
namespace ZentaNor.LorsaZa.AddIn.Dal;

public class Constants
{
    public const int SERVICE_RETRY_COUNT = 12;
    public const int WAIT_FOR_SERVICE_RUN_DELAY = 5;
    public const string RENVIDEX_RESTART_POLICY_NAME = "RenviDex_Restart";
    public const string LORSAZA_RESTART_POLICY_NAME = "LorsaZa_Restart";
    public const string INJECTION_PROPERTY_ORDER_NAME = "Order";
    public const string INJECTION_PROPERTY_RETRY_COUNT_NAME = "RetryCount";
    public const string INJECTION_PROPERTY_WAIT_FOR_SERVICE_RUN_DELAY_NAME = "WaitForServiceRunDelay";
}
