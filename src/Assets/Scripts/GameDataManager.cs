using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


public static class GameDataManager

{
    public static string GetAppDataPath(){
        return Application.persistentDataPath;
    }

    // метод для получения автосейва игры
    // параметр formatedStringFile позволяет получить автосейв, тип которого определяется этим параметром
    // по умолчанию равняется false, поэтому будет вызываться метод LoadGameFromFile - старый формат автосейва
    // возвращает ComplexGameInfo или null
    public static ComplexGameInfo GetAutosaveGameData(bool formatedStringFile = false, bool multiplayerGame = false) {
        // The backlog file is never read here; only the main autosave name for the given format
        // and mode.
        string pathToFile = GetPathForAutoSaveFile(false, formatedStringFile, multiplayerGame);
        ComplexGameInfo gameInfo;

        if (formatedStringFile) {
            gameInfo = LoadGameFromFileWithFormatedString(pathToFile);
        }
        else {
            gameInfo = LoadGameFromFile(pathToFile);
        }

        return gameInfo;
    }

    // метод для проверки, есть ли начальный сейв для продолжения игры
    public static bool IsAnyGameToContinue() {
        bool gameToContinue = false;

        // Only the default autosave is checked: binary format, single player.
        ComplexGameInfo autoSavedGame = GetAutosaveGameData();
        if (autoSavedGame != null) {
            gameToContinue = autoSavedGame.IsGameUnfinished();
        }

        return gameToContinue;
    }

    // метод для выполнения нового открытого первоначального внутриигрового сохранения
    // путь к файлу автосейва определяется тем, мультиплеерная ли текущая игра
    public static void MakeAutoSave(bool backLogSave = false) {
        // With no current game state nothing is written and any existing autosave stays as it is.
        if (GameState.GameStateInstance != null)
        {
            ComplexGameInfo gameInfo = new ComplexGameInfo(GameState.GameStateInstance);
            // Autosaves are always written in the binary format, never the "_FS" one, so
            // GetAutosaveGameData(true) only finds files written by other means.
            SaveGameToFile(gameInfo, GetPathForAutoSaveFile(backLogSave, false, GameState.GameStateInstance.MultiplayerGame));
        }
    }

    // метод для получения пути к файлу автосейва
    public static string GetPathForAutoSaveFile(bool backLogSave = false, bool formatedStringLog = false, bool multiplayerGame = false) {
        string fileName = "AUTOSAVE";

        if (formatedStringLog)
        {
            fileName += "_FS";
        }

        if (multiplayerGame) {
            fileName += "_MULTI";
        }
        // Suffixes go before the extension and the backlog prefix goes last, e.g. backLog, binary,
        // multiplayer gives "BACKLOG_AUTOSAVE_MULTI.gam".
        fileName += ".gam";

        if (backLogSave)
        {
            fileName = "BACKLOG_" + fileName;
        }

        return GetPathForFile(fileName);
    }

    public static string GetPathForFile(string fileName){
        // Files sit directly in the persistent data folder, e.g.
        // "<persistentDataPath>/AUTOSAVE.gam".
        return GetAppDataPath() + "/" + fileName;
    }
 
    // метод для загрузки сохранения из файла
    // метод возвращает null, если создать ComplexGameInfo не удалось
    public static ComplexGameInfo LoadGameFromFile(string pathToFile) {
        ComplexGameInfo gameInfo = null;

        if (!String.IsNullOrEmpty(pathToFile)) {
            // если файла с таким именем нету - загружать пока нечего
            if (File.Exists(pathToFile)) {
                using (Stream stream = new FileStream(pathToFile, FileMode.Open)) {
                    // Every deserialization failure, including a type refused by the binder,
                    // becomes null here, the same result as a missing file.
                    IFormatter formatter = new BinaryFormatter { Binder = new GameTypesBinder() };
                    try{
                        gameInfo = (ComplexGameInfo)formatter.Deserialize(stream);
                    }catch{
                        gameInfo = null;
                    }
                    stream.Dispose();
                }
            }
        }

        return gameInfo;
    }

    public static ComplexGameInfo LoadGameFromFormatedString(string savedGame) {
        ComplexGameInfo gameInfo = null;

        if (!String.IsNullOrEmpty(savedGame)) {
            // A string that is not valid Base64 throws FormatException here, before the try, so it
            // reaches the caller; the file loader below calls this inside its own catch.
            byte[] savedGameBytes = Convert.FromBase64String(savedGame);

            using (MemoryStream stream = new MemoryStream(savedGameBytes)) {
                IFormatter formatter = new BinaryFormatter { Binder = new GameTypesBinder() };
                try
                {
                    gameInfo = (ComplexGameInfo)formatter.Deserialize(stream);
                }
                catch
                {
                    gameInfo = null;
                }
                stream.Dispose();
            }
        }

        return gameInfo;
    }

    // метод для загрузки объекта информации о промоушенах из файла
    public static PromotionInfoList LoadPromotionInfoListFromFile(string pathToFile) {
        PromotionInfoList promotionInfoList = null;

        if (!String.IsNullOrEmpty(pathToFile)) {
            // если файла с таким именем нету - загружать пока нечего
            if (File.Exists(pathToFile)) {
                using (Stream stream = new FileStream(pathToFile, FileMode.Open)) {
                    IFormatter formatter = new BinaryFormatter();
                    try {
                        promotionInfoList = (PromotionInfoList)formatter.Deserialize(stream);
                    }catch {
                        promotionInfoList = null;
                    }
                    stream.Dispose();
                }
            }
        }

        return promotionInfoList;
    }

    // метод для загрузки текстуры из файла
    public static Texture2D LoadTextureFromFile(string pathToFile) {
        Texture2D texture = null;
        byte[] texByte = null;

        // A missing file gives null, and so does a null path, since File.Exists returns false for
        // it.
        if (File.Exists(pathToFile)) {
            texByte = System.IO.File.ReadAllBytes(pathToFile);
        }

        if (texByte != null) {
            // The 1x1 size is only a placeholder; LoadImage replaces it with the size of the
            // decoded image.
            texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            // Bytes that do not decode as an image give null rather than a blank texture.
            if (!texture.LoadImage(texByte)) {
                texture = null;
            }
        }

        return texture;
    }

    // метод для получения игрового сейва с помощью закодированной строки
    public static ComplexGameInfo LoadGameFromFileWithFormatedString(string pathToFile) {
        ComplexGameInfo gameInfo = null;

        if (!String.IsNullOrEmpty(pathToFile)) {
            // если файла с таким именем нету - загружать пока нечего
            if (File.Exists(pathToFile)) {
                using (Stream stream = new FileStream(pathToFile, FileMode.Open)) {
                    string savedGame = "";
                    try {
                        using (StreamReader sr = new StreamReader(stream)) {
                            // читаем весь файл в строку
                            savedGame = sr.ReadToEnd();
                            sr.Dispose();
                        }
                        // уже в Load делается проверка на строку null или empty, поэтому дополнительная здесь не нужна
                        gameInfo = LoadGameFromFormatedString(savedGame);
                    }catch {
                        gameInfo = null;
                    }
                    stream.Dispose();
                }
            }
        }
        return gameInfo;
    }

    // метод для получения объекта информации о полученном результате хода из закодированной строки
    public static ComplexPlayerTurnInfo GetPlayerTurnInfoFromFormatedString(string savedTurnInfo) {
        ComplexPlayerTurnInfo turnInfo = null;

        if (!String.IsNullOrEmpty(savedTurnInfo)) {
            byte[] turnInfoBytes = Convert.FromBase64String(savedTurnInfo);

            using (MemoryStream stream = new MemoryStream(turnInfoBytes)) {
                IFormatter formatter = new BinaryFormatter { Binder = new GameTypesBinder() };
                try
                {
                    turnInfo = (ComplexPlayerTurnInfo)formatter.Deserialize(stream);
                }
                catch
                {
                    turnInfo = null;
                }
                stream.Dispose();
            }
        }

        return turnInfo;
    }
 
    // метод для сохранения сохранения в файл
    public static void SaveGameToFile(ComplexGameInfo gameInfo, string pathToFile) {
        if (gameInfo != null && !String.IsNullOrEmpty(pathToFile)) {
            // FileMode.Create replaces an existing file, so each save overwrites the previous one
            // at that path.
            using (Stream stream = File.Open(pathToFile, FileMode.Create)) {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, gameInfo);
                stream.Dispose();
            }
        }
    }

    // возвращает текстовое представление игрового сейва в случае, если разослать его по электронной почте стало проще, чем скинуть файл
    public static string SaveGameToFormatedString(ComplexGameInfo gameInfo) {
        // Null input gives an empty string, which LoadGameFromFormatedString turns back into null.
        string returnString = string.Empty;
        if (gameInfo != null)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, gameInfo);
                // The output is Base64 of the binary form, the input LoadGameFromFormatedString
                // expects.
                returnString = Convert.ToBase64String(stream.ToArray());
                stream.Dispose();
            }
        }

        return returnString;
    }

    // метод для сохранения в файл объекта информации о промоушенах
    public static void SavePromotionInfoListToFile(PromotionInfoList promotionInfoList, string pathToFile) {
        if (promotionInfoList != null && !String.IsNullOrEmpty(pathToFile)) {
            using (Stream stream = File.Open(pathToFile, FileMode.Create)) {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, promotionInfoList);
                stream.Dispose();
            }
        }
    }

    // метод для сохранения текстуры в файл
    public static void SaveTextureToFile(Texture2D texture, string pathToFile) {
        // The bytes are always JPEG, whatever extension the path has.
        System.IO.File.WriteAllBytes(pathToFile, texture.EncodeToJPG());
    }    

    // метод для конвертирования объекта информации о полученном результате хода в закодированную строку
    public static string ConvertPlayerTurnInfoToFormatedString(ComplexPlayerTurnInfo playerTurnInfo) {
        string returnString = string.Empty;
        if (playerTurnInfo != null) {
            using (MemoryStream stream = new MemoryStream()) {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, playerTurnInfo);
                // This string is what GetPlayerTurnInfoFromFormatedString reads back.
                returnString = Convert.ToBase64String(stream.ToArray());
                stream.Dispose();
            }
        }
 
        return returnString;
    }

    // Binder of the formatters that read saves and turns: only the game's own types, their arrays and generic collections,
    // and plain values, so that a save or a turn sent by another player cannot make the formatter build anything else
    public sealed class GameTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName) {
            // Passing true makes a name that cannot be resolved throw here as well, so an unknown
            // type and a forbidden one both end in the loader's catch and come back as null.
            Type type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!isAllowed(type)) {
                throw new SerializationException("Type not allowed in game data: " + type);
            }
            return type;
        }

        private static bool isAllowed(Type type) {
            if (type.IsArray) {
                // Arrays are judged by their element type, recursively, so int[][] or an array of
                // game types passes.
                return isAllowed(type.GetElementType());
            }
            // Generic arguments are checked before the assembly test, so List<T> or
            // Dictionary<K,V> passes only when every argument passes too.
            if (type.IsGenericType && !Array.TrueForAll(type.GetGenericArguments(), isAllowed)) {
                return false;
            }
            // System.Collections.Generic is accepted only from the assembly that defines object;
            // the same namespace in any other assembly is refused.
            return type.Assembly == typeof(GameTypesBinder).Assembly || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object)
                || (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic");
        }
    }
}
