/*
 * Builds ten sample testModel records and serializes them with Newtonsoft. It then reads the same
 * JSON back both as an untyped object and, by wrapping the array in a testModels field, into
 * testModelList through JsonUtility, printing all three.
 */
using System.Collections.Generic;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class Test : MonoBehaviour
{
    public List<testModel> testLists;
    public int no;
    // Start is called before the first frame update
    void Start()
    {
        testLists = new List<testModel>();
        for(int i=0;i<10;i++) {
            testModel testItem = new testModel();
            testItem.id = i.ToString();
            testItem.name = "Name "+i.ToString();
            testItem.age = "Age "+i.ToString();
            testItem.hobby = "Hobby "+i.ToString();
            testLists.Add(testItem);
        }
        string jsonString = JsonConvert.SerializeObject(testLists);
        object jsonObject = JsonConvert.DeserializeObject(jsonString);

        // JsonUtility cannot read a bare top-level array, so the array is wrapped as
        // {"testModels":[...]} to fill testModelList.
        testModelList myTestList = JsonUtility.FromJson<testModelList>("{\"testModels\":"+jsonString+"}");

        print(jsonString);
        print(jsonObject);
        // Prints "Age 0", the age of the first item built in the loop.
        print(myTestList.testModels[0].age);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

[System.Serializable]
public class testModel {
    public string id;
    public string name;
    public string age;
    public string hobby;
}

[System.Serializable]
public class testModelList {
    public testModel[] testModels;
}
