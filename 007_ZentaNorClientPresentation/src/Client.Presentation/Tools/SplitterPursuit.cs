/*
 * The side a splitter follows, left or right, numbered from 1.
 */
namespace ZentaNor.Client.Presentation.Tools
{
    public enum SplitterPursuit
    {
        Left = 1,
        Right = 2,
    }
}
