namespace NovelData
{
    /// <summary>
    /// Receives config changes split by value type.
    /// </summary>
    public interface IConfigObserver
    {
        /// <summary>
        /// field names the changed setting and value is its new value.
        /// </summary>
        void OnFloatValueChange(string field, float value);
        void OnBoolValueChange(string field, bool value);

        /// <summary>
        /// 複雑な型もこれで済ます
        /// 内部でデシリアライズ
        /// </summary>
        /// <param name="field">Field.</param>
        /// <param name="value">Value.</param>
        void OnStringValueChange(string field, string value);
    }
}
