// Buffer status
public enum OnlineMapsBufferStatus
{
  /// <summary>
  /// Ожидание
  /// </summary>
  wait,
  /// <summary>
  /// В процессе
  /// </summary>
  working,
  /// <summary>
  /// Завершено
  /// </summary>
  complete,
  /// <summary>
  /// Начать загрузку
  /// </summary>
  start,
  /// <summary>
  /// Освобождён.
  /// </summary>
  disposed,
}

/// <summary>
/// Members take ordinal values from zero in declaration order.
/// </summary>
public enum OnlineMapsEvents
{
  /// <summary>
  /// Сменили положение камеры на карте
  /// </summary>
  changedPosition,
  /// <summary>
  /// Сменили масштабирование на карте
  /// </summary>
  changedZoom,
}

// Supported Find Direction avoid type
public enum OnlineMapsFindDirectionAvoid
{
  none,
  tolls,
  highways,
  ferries,
}

// Find Direction mode
public enum OnlineMapsFindDirectionMode
{
  driving,
  walking,
  bicycling,
  transit,
}

// Find Direction units
public enum OnlineMapsFindDirectionUnits
{
  metric,
  imperial,
}

// Location Service marker type
public enum OnlineMapsLocationServiceMarkerType
{
  twoD,
  threeD,
}

/// <summary>
/// Режим 2D маркеров маркера
/// </summary>
public enum OnlineMapsMarker2DMode
{
  /// <summary>
  /// На земле.
  /// </summary>
  flat,
  /// <summary>
  /// В полный рост.
  /// </summary>
  billboard,
}

/// <summary>
/// Defines how position range is measured.
/// </summary>
public enum OnlineMapsPositionRangeType
{
  /// <summary>
  /// Distance is measured from center of longitude and latitude projections.
  /// </summary>
  center,
  /// <summary>
  /// Distance is measured from longitude and latitude borders. This way you can be sure that all tiles in the range are in the specified area.
  /// </summary>
  border,
}

// Supported Online Maps provider
public enum OnlineMapsProviderEnum
{
  /// <summary>
  /// Unity serializes enum fields as integers. Inserting or reordering members shifts the stored
  /// values of every later member.
  /// </summary>
  arcGis,
  google,
  nokia,
  mapQuest,
  virtualEarth,
  openStreetMap,
  sputnik,
  aMap,
  /// <summary>
  /// Pinned to 999, so providers added above it never change its value. The members before it take
  /// 0 through 7.
  /// </summary>
  custom = 999,
}

// Query status
public enum OnlineMapsQueryStatus
{
  downloading,
  success,
  error,
  disposed
}

// Query type
public enum OnlineMapsQueryType
{
  none,
  location,
  direction,
  osm,
  places,
  autocomplete,
  elevation,
  geonames,
  placeDetails,
  ors,
  bingMapsLocation,
  nominatim,
}

/// <summary>
/// Supported redraw type.
/// </summary>
public enum OnlineMapsRedrawType
{
  /// <summary>
  /// Перерисовать всю карту
  /// </summary>
  full,
  /// <summary>
  /// Перерисовать только границу текущего положения камеры. (тех, что показаны на экране)
  /// </summary>
  area,
  /// <summary>
  /// Holds ordinal 2. Inserting a member above it changes that value.
  /// </summary>
  move,
  none,
}

/// <summary>
/// Способы отображения информации.
/// </summary>
public enum OnlineMapsShowMarkerTooltip
{
  /// <summary>
  /// При наведении мыши
  /// </summary>
  onHover,
  /// <summary>
  /// При клике мыши
  /// </summary>
  onPress,
  always,
  /// <summary>
  /// Не отображать информацию о маркере.
  /// </summary>
  none,
}

// Map library.
public enum OnlineMapsSource
{
    /// <summary>
    /// Holds ordinal 0, so it is the default for an unset field of this type.
    /// </summary>
    Online,
    /// <summary>
    /// Не используем тайлы, используем обычное растягивание картинки.
    /// </summary>
    Resources,
    /// <summary>
    /// Используем тайлы в плоских игровых объектах (не в текстуре)
    /// </summary>
    ResourcesAndOnline
}

// Target of the map.
public enum OnlineMapsTarget
{
    texture,
    tileset,
}

/// <summary>
/// Members take ordinal values from zero in declaration order. disposed is last, at 5.
/// </summary>
public enum OnlineMapsTileStatus
{
    none,
    loading,
    loaded,
    loadedFromCache,
    error,
    disposed
}

/// <summary>
/// Defines 2D Marker pivot location.
/// </summary>
public enum OnlineMapsTilesetCheckMarker2DVisibility
{
  /// <summary>
  /// Проверим видимость маркера по его центру.
  /// Если центр маркера не виден на экране, то он не будет рисоваться совсем.
  /// </summary>
  pivot,
  /// <summary>
  /// Будем проверять видимость маркера по его границам.
  /// если хоть какая-то часть маркера видна, то рисуем маркер.
  /// </summary>
  bounds,
}

/// <summary>
/// Defines how tileset position connected with range coordinates.
/// </summary>
public enum OnlineMapsRWTConnectorMode
{
  /// <summary>
  /// Marker is visible outside, tileset always turn target
  /// </summary>
  markerOnPosition,
  /// <summary>
  /// Tileset is fixed in scene, always target center of map.
  /// </summary>
  centerOnPosition
}

/// <summary>
/// Способы обработки координат, по которым будет центрирована карта.
/// </summary>
public enum OnlineMapsRWTConnectorPositionMode
{
  /// <summary>
  /// Указываем transform, по координатам которого можно будет определить связанную с ним точку.
  /// </summary>
  transform,
  /// <summary>
  /// Указываем координаты.
  /// </summary>
  coordinates,
  /// <summary>
  /// Holds ordinal 2. New members appended after it keep the existing values stable.
  /// </summary>
  scenePosition
}
