/*
 * Exercises the storage API against three locations named "SessionStorage", "PlayerPrefs" and
 * "Disk". For each location it logs in a test account, writes one value of each supported type,
 * logs the raw stored values, reads them back through the typed getters and logs an export of the
 * data. The PlayerPrefs and Disk passes also delete one key and save before reading back. The
 * location is passed in several overload forms (plain name, tuple and LocationEventData), so each
 * form gets called at least once.
 */
using StorageInterface;
using System;
using System.Text;
using UnityEngine;

public class ModuleTester : MonoBehaviour
{
    private const string LOGIN_ID = "TESTACCOUNT";

    private void Start()
    {
        // This LocationEventData is reused for every read in the session pass.
        LocationEventData session = new LocationEventData { name = "SessionStorage" };
        StorageInterface.Storage.LoginUser(LOGIN_ID);
        // Each setter in this pass passes the location in a different form: as a plain string, as
        // a (name, object) tuple, or as a LocationEventData.
        StorageInterface.Storage.SetBool("BoolTest", true, "SessionStorage", ("SessionStorage", (object)null), "SessionStorage");
        // The extreme values int.MaxValue and float.MinValue test whether the boundaries of each
        // type survive storage.
        StorageInterface.Storage.SetInt("IntTest", int.MaxValue, ("SessionStorage", (object)null));
        StorageInterface.Storage.SetFloat("FloatTest", float.MinValue, ("SessionStorage", (object)4));
        // The current time makes the stored string differ on every run.
        StorageInterface.Storage.SetString("StringTest", DateTime.Now.ToString(), new LocationEventData { name = "SessionStorage" });
        StorageInterface.Storage.SetBytes("BytesTest", Encoding.ASCII.GetBytes("I have a bunch of bytes to convert"), session);
        Debug.Log(StorageInterface.Storage.GetRaw("BoolTest", "SessionStorage"));
        Debug.Log(StorageInterface.Storage.GetRaw("IntTest", session));
        Debug.Log(StorageInterface.Storage.GetRaw("FloatTest", session));
        Debug.Log(StorageInterface.Storage.GetRaw("StringTest", session));
        Debug.Log(StorageInterface.Storage.GetRaw("BytesTest", session));
        // The typed getters' results are discarded, and each is passed default as its third
        // argument.
        StorageInterface.Storage.GetBool("BoolTest", session, default);
        StorageInterface.Storage.GetInt("IntTest", session, default);
        StorageInterface.Storage.GetFloat("FloatTest", session, default);
        StorageInterface.Storage.GetString("StringTest", session, default);
        StorageInterface.Storage.GetBytes("BytesTest", session, default);
        // This export names only four keys and leaves out FloatTest, while ExportAllDataFrom on
        // the next line exports everything in the location.
        Debug.Log(StorageInterface.Storage.ExportDataFrom("SessionStorage", "BytesTest", "BoolTest", "StringTest", "IntTest"));
        Debug.Log(StorageInterface.Storage.ExportAllDataFrom("SessionStorage"));
        // The user is logged out and then logged in again before the PlayerPrefs pass begins.
        StorageInterface.Storage.LogoutUser();
        LocationEventData prefs = new LocationEventData { name = "PlayerPrefs" };
        StorageInterface.Storage.LoginUser(LOGIN_ID);
        StorageInterface.Storage.SetBool("BoolTest", true, "PlayerPrefs");
        StorageInterface.Storage.SetInt("IntTest", int.MaxValue, "PlayerPrefs");
        StorageInterface.Storage.SetFloat("FloatTest", float.MinValue, "PlayerPrefs");
        StorageInterface.Storage.SetString("StringTest", DateTime.Now.ToString(), "PlayerPrefs");
        StorageInterface.Storage.SetBytes("BytesTest", Encoding.ASCII.GetBytes("I have a bunch of bytes to convert"), "PlayerPrefs");
        Debug.Log(StorageInterface.Storage.GetRaw("BoolTest", prefs));
        Debug.Log(StorageInterface.Storage.GetRaw("IntTest", prefs));
        Debug.Log(StorageInterface.Storage.GetRaw("FloatTest", prefs));
        Debug.Log(StorageInterface.Storage.GetRaw("StringTest", prefs));
        Debug.Log(StorageInterface.Storage.GetRaw("BytesTest", prefs));
        // FloatTest is deleted before the save, so the GetFloat below reads a key that is no
        // longer there.
        StorageInterface.Storage.DeleteKey(prefs, "FloatTest");
        StorageInterface.Storage.Save(prefs);
        StorageInterface.Storage.GetBool("BoolTest", prefs, default);
        StorageInterface.Storage.GetInt("IntTest", prefs, default);
        StorageInterface.Storage.GetFloat("FloatTest", prefs, default);
        StorageInterface.Storage.GetString("StringTest", prefs, default);
        StorageInterface.Storage.GetBytes("BytesTest", prefs, default);
        Debug.Log(StorageInterface.Storage.ExportDataFrom("PlayerPrefs", "BytesTest", "BoolTest", "StringTest", "IntTest"));
        Debug.Log(StorageInterface.Storage.ExportAllDataFrom("PlayerPrefs"));
        // The Disk pass repeats the PlayerPrefs pass step for step against the "Disk" location.
        LocationEventData disk = new LocationEventData { name = "Disk" };
        StorageInterface.Storage.LoginUser(LOGIN_ID);
        StorageInterface.Storage.SetBool("BoolTest", true, "Disk");
        StorageInterface.Storage.SetInt("IntTest", int.MaxValue, "Disk");
        StorageInterface.Storage.SetFloat("FloatTest", float.MinValue, "Disk");
        StorageInterface.Storage.SetString("StringTest", DateTime.Now.ToString(), "Disk");
        StorageInterface.Storage.SetBytes("BytesTest", Encoding.ASCII.GetBytes("I have a bunch of bytes to convert"), "Disk");
        Debug.Log(StorageInterface.Storage.GetRaw("BoolTest", disk));
        Debug.Log(StorageInterface.Storage.GetRaw("IntTest", disk));
        Debug.Log(StorageInterface.Storage.GetRaw("FloatTest", disk));
        Debug.Log(StorageInterface.Storage.GetRaw("StringTest", disk));
        Debug.Log(StorageInterface.Storage.GetRaw("BytesTest", disk));
        StorageInterface.Storage.DeleteKey(disk, "FloatTest");
        StorageInterface.Storage.Save(disk);
        StorageInterface.Storage.GetBool("BoolTest", disk, default);
        StorageInterface.Storage.GetInt("IntTest", disk, default);
        StorageInterface.Storage.GetFloat("FloatTest", disk, default);
        StorageInterface.Storage.GetString("StringTest", disk, default);
        StorageInterface.Storage.GetBytes("BytesTest", disk, default);
        Debug.Log(StorageInterface.Storage.ExportDataFrom("Disk", "BytesTest", "BoolTest", "StringTest", "IntTest"));
        Debug.Log(StorageInterface.Storage.ExportAllDataFrom("Disk"));
    }
}
