using System.Collections.Generic;
public class WbEventParameter {

    private Dictionary<string, object> parameter = new Dictionary<string, object>();

    public void addParameter(string key, object value) {
        parameter.Add(key, value);
    }

    public T getValue<T>(string key) {
        return (T)parameter[key];
    }

    public void clearParameterData() {
        parameter.Clear();
    }

    public bool hasParameter(string paramenterName) {
        return parameter.ContainsKey(paramenterName);
    }
}
