using Round.Lib.Http;
using Round.Lib.Localization;

namespace Round.Lib.Web.OpenApi;

/// <summary>
/// Базовый класс для генерации примеров объектов ответов сервера в Open API.
/// </summary>
/// <typeparam name="TResponse">Тип ответа.</typeparam>
public abstract class ResponseExample<TResponse>
    : IExampleProvider
{
    #region Fields

    /// <summary>
    /// Объект ответа.
    /// </summary>
    private TResponse? _response;

    #endregion // Fields

    #region Properties

    /// <summary>
    /// Объект примера ответа.
    /// </summary>
    protected abstract TResponse Response { get; }

    /// <inheritdoc />
    public virtual string Name => GetType().Name;

    #endregion // Properties

    #region Methods

    /// <inheritdoc />
    object IExampleProvider.GetExample() => _response ??= Response;

    #endregion // Methods

    #region Functions

    /// <summary>
    /// Создать новый случайный base64 используя guid.
    /// </summary>
    protected static string NewBase64 => $"{Guid.NewGuid():N}{Guid.NewGuid():N}==";

    /// <summary>
    /// Создать новый случайный guid.
    /// </summary>
    protected static string NewGuidString => $"{Guid.NewGuid():D}";

    /// <summary>
    /// Создать новый случайный guid.
    /// </summary>
    protected static Guid NewGuid => Guid.NewGuid();

    #endregion // Functions
}

/// <summary>
/// Класс для генерации примеров объектов ответов сервера в Open API.
/// </summary>
/// <remarks>
/// Конструктор.
/// </remarks>
public sealed class ApiResponseExample()
    : ResponseExample<ApiResponse>
{
    #region Properties

    /// <inheritdoc />
    protected override ApiResponse Response => new();

    #endregion // Properties
}

/// <summary>
/// Базовый класс для генерации примеров объектов ответов сервера в Open API со списком данных, постранично.
/// </summary>
/// <typeparam name="TModel">Тип модели.</typeparam>
public abstract class ListApiResponseExample<TModel>
    : ResponseExample<ListApiResponse<TModel>>;

/// <summary>
/// Базовый класс для генерации примеров объектов ответов сервера в Open API с данными одного объекта.
/// </summary>
/// <typeparam name="TModel">Тип модели.</typeparam>
public abstract class DataApiResponseExample<TModel>
    : ResponseExample<DataApiResponse<TModel>>;

/// <summary>
/// Базовый класс для генерации примеров объектов ответов сервера в Open API без данных.
/// </summary>
/// <typeparam name="TModel">Тип модели.</typeparam>
public abstract class ApiResponseExample<TModel>
    : ResponseExample<ApiResponse>;
