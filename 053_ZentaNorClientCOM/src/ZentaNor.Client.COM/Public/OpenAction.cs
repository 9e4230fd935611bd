/*
 * Document open modes, with implicit values Edit=0 through Open=3.
 */
namespace ZentaNor.Client.COM;

public enum OpenAction
{
    Edit,
    View,
    Print,
    Open
}
