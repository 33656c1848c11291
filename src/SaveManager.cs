/*
 * Keeps game variables as string key/value pairs in memory and persists them to save.dat under
 * MainConsts.SAVE_DIR as one encrypted Base64 line. The single instance from getInstance loads the
 * file on first use. Typed getters and setters convert ints and floats to and from strings.
 * Changes stay in memory until SaveGame rewrites the file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;

public class SaveManager
{
    /// <summary>
    /// Every value is stored as a string, so int and float values are converted on set and parsed
    /// again on get.
    /// </summary>
    private Dictionary<string, string> _gameVars = null;

    /// <summary>
    ///  コンストラクタは隠ぺい
    /// </summary>
    private SaveManager()
    {
        _gameVars = new Dictionary<string, string>();

        // The folder is created up front so that SaveGame can later create the file inside it.
        if (!Directory.Exists(MainConsts.SAVE_DIR))
        {
            Directory.CreateDirectory(MainConsts.SAVE_DIR);
        }

        if (this.isSavedGame())
        {
            // Only the first line is read, because SaveGame writes the whole store as a single
            // encrypted line.
            StreamReader sr = File.OpenText(MainConsts.SAVE_DIR + "/save.dat");
            string line = sr.ReadLine();
            sr.Close();

            string decrypted = CryptHelper.DecryptFromBase64(line);
            // Once decrypted, the text holds entries separated by '\n', each in the form
            // key=value.
            string[] vars = decrypted.Split('\n');


            for (int i=0 ; i < vars.Length ; i ++)
            {
                int p = vars[i].IndexOf("=");
                // Requiring p > 0 skips pieces with no '=', pieces that start with '=', and the
                // empty piece after the final '\n'. The split is at the first '=', so "scene=a=b"
                // gives the key "scene" and the value "a=b".
                if (p > 0)
                {
                    this.setStringKey(vars[i].Substring(0, p), vars[i].Substring(p + 1));
                }
            }
        }
    }

    // シングルトン
    private static SaveManager obj = null;

    // インスタンスを取得する
    public static SaveManager getInstance()
    {
        // インスタンスが存在しない場合インスタンス化し、ていれば存在しているインスタンスを返す
        if (SaveManager.obj == null)
        {
            // The first call builds the instance, which creates the folder and loads any existing
            // save at that point.
            SaveManager.obj = new SaveManager();
        }

        return SaveManager.obj;
    }

    // セーブを行う
    public void SaveGame()
    {
        // 保資ためのデータ
        StringBuilder gameData = new StringBuilder();

        foreach (string key in _gameVars.Keys)
        {
            // This writes the same key=value and '\n' layout that the constructor parses back.
            gameData.Append(key + "=" + _gameVars[key] + '\n');
        }

        // CreateText replaces any existing save file completely.
        StreamWriter f = File.CreateText(MainConsts.SAVE_DIR + "/save.dat");
        f.WriteLine(CryptHelper.EncryptToBase64(gameData.ToString()));
        f.Close();
    }

    // セーブしているゲームがあるかどうか、あったならtrueを返す
    public bool isSavedGame()
    {
        return File.Exists(MainConsts.SAVE_DIR + "/save.dat");
    }

    /// <summary>
    /// int型の値を取得する
    /// </summary>
    /// <param name="key">取得する値が保存されているキー</param>
    public int getIntKey(string key)
    {
        try
        {
            if (_gameVars.ContainsKey(key))
            {
                // A missing key and a value that fails to parse both return 0, so use containsKey
                // to tell a stored 0 apart from an absent key.
                return Int32.Parse(_gameVars[key]);
            }
            else
            {
                return 0;
            }
        } catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// 文字列型の値を取得する
    /// </summary>
    /// <param name="key">取得する値が保存されているキー</param>
    public string getStringKey(string key)
    {
        if (_gameVars.ContainsKey(key))
        {
            return _gameVars[key];
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 浮動小数点型の値を取得する
    /// </summary>
    /// <param name="key">取得する値が保存されているキー</param>
    public float getFloatKey(string key)
    {
        try
        {
            if (_gameVars.ContainsKey(key))
            {
                // float.Parse uses the current culture, as does val.ToString() in setFloatKey.
                return float.Parse(_gameVars[key]);
            }
            else
            {
                return 0;
            }
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// int型の値を保存する
    /// </summary>
    /// <param name="key">保存する時のキー</param>
    /// <param name="val">値</param>
    public void setIntKey(string key, int val)
    {
        if (_gameVars.ContainsKey(key))
        {
            _gameVars[key] = val.ToString();
        }
        else
        {
            _gameVars.Add(key, val.ToString());
        }
    }

    /// <summary>
    /// 文字列型の値を保存する
    /// </summary>
    /// <param name="key">保存する時のキー</param>
    /// <param name="val">値</param>
    public void setStringKey(string key, string val)
    {
        if (_gameVars.ContainsKey(key))
        {
            _gameVars[key] = val;
        }
        else
        {
            _gameVars.Add(key, val);
        }
    }

    /// <summary>
    /// 浮動小数点型の値を保存する
    /// </summary>
    /// <param name="key">保存する時のキー</param>
    /// <param name="val">値</param>
    public void setFloatKey(string key, float val)
    {
        if (_gameVars.ContainsKey(key))
        {
            _gameVars[key] = val.ToString();
            return;
        }
        else
        {
            _gameVars.Add(key, val.ToString());
        }
    }

    /// <summary>
    /// キーの値を削除する
    /// </summary>
    /// <param name="key">削除するキー</param>
    public void deleteKey(string key)
    {
        if (_gameVars.ContainsKey(key))
        {
            _gameVars.Remove(key);
        }
    }

    /// <summary>
    /// 全てのキーの値を削除する
    /// </summary>
    public void deleteAll()
    {
        // This clears memory only, and the file on disk is unchanged until SaveGame runs.
        _gameVars.Clear();
    }

    /// <summary>
    /// キーが存在するかチェックする
    /// </summary>
    /// <param name="key">チェックするキー名</param>
    public bool containsKey(string key)
    {
        return _gameVars.ContainsKey(key);
    }
    
    /// <summary>
    ///  全てのキーを削除し、シーンナンバーだけを設定する
    /// </summary>
    /// <param name="sceneNumber">設定するシーンナンバー</param>
    public void Reset(string sceneNumber)
    {
        this.deleteAll();
        // After Reset, the store holds only the "scene" key, and nothing is written to disk until
        // SaveGame is called.
        this.setStringKey("scene", sceneNumber);
    }
}
