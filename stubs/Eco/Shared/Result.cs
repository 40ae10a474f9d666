// Stand-in of the Eco server's results (Eco.Shared.Utils): whether something may happen, and the message why not.
using Eco.Shared.Localization;

namespace Eco.Shared.Utils
{
    public partial class Result
    {
        public Result(bool success, string message) { Success = success; Message = message ?? ""; }

        public bool Success { get; }
        public string Message { get; }

        public static Result Succeeded { get; } = new(true, "");
        public static Result FailLocStr(string text) => new(false, text);
        public static Result FailLoc(FormattableString text) => new(false, Localizer.Do(text));
        public static Result Fail(LocString text) => new(false, text);
        /// <summary>A failing result with the text.</summary>
        public static Result LocalizeStr(string text) => new(false, text);
    }

    /// <summary>A result whose message is made only when asked for.</summary>
    public partial class LazyResult
    {
        private readonly object context;
        private readonly Func<object, Result> makeResult;

        public LazyResult(bool success, object context, Func<object, Result> makeResult) { Success = success; this.context = context; this.makeResult = makeResult; }
        public LazyResult(Result result) : this(result.Success, result, r => (Result)r) { }

        public bool Success { get; }
        public string Message => makeResult?.Invoke(context)?.Message ?? "";

        public static LazyResult Succeeded { get; } = new(Result.Succeeded);
        public static LazyResult FailedNoMessage { get; } = new(false, null, null);

        public static implicit operator LazyResult(Result result) => new(result);
        public static implicit operator bool(LazyResult result) => result?.Success ?? false;
    }

    /// <summary>The one instance of a server-wide type.</summary>
    public static partial class Singleton<T> where T : new()
    {
        public static T Obj { get; } = new();
    }
}
