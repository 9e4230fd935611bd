namespace ZentaNor.Client.BusinessLogic.Converters.Interfaces {
    /// <summary>
    /// Converter from one model to another
    /// </summary>
    public interface IResponseConverter<out TOutput, TInput> {
        /// <summary>
        /// Converts one model to another
        /// </summary>
        TOutput Convert(TInput response, params object[] convertParams);
    }
}
