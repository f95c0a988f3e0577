/*
 * Checks every entity in a binding list and stores per-property error or info markers in each
 * entity's CustomProperties, returning false if any error was found. For each property carrying a
 * ValidationTypeAttribute, it runs the client-count check and then the comma, empty and duplicate
 * checks, picked by comparing positions in the ValidationType order. The first check that fires
 * writes its marker and skips the rest. A property that passes has any old marker removed.
 */
using System.Collections.Generic;
using System.Linq;
using DalroTo.FailOver.MMC.Data.Bindings;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.FailOver.MMC.Data
{
  public static class DataEntityValidator
  {
    public static bool ValidateData(BindingSourceList source)
    {
      bool isDataOk = true;
      foreach (HADataEntity data in source)
      {
        // ErrorTexts is reset on each run, while the markers below go into CustomProperties under
        // the key built next.
        data.ErrorTexts = new Dictionary<string, string>();

        foreach(var property in data.GetType().GetProperties())
        {
          var propertyName = "ErrorInfo::" + property.Name;
          // Properties that are not strings read as null here.
          string value = property.GetValue(data, null) as string;
          var valType = property.GetCustomAttributes(typeof (ValidationTypeAttribute), true).FirstOrDefault() as ValidationTypeAttribute;

          if (valType != null && valType.Type != ValidationType.None)
          {
            if(valType.Type == ValidationType.Clients)
            {
              // A list with fewer than two comma-separated entries, such as "srvA", only gets an
              // info marker. isDataOk stays true, and continue keeps that marker from being
              // cleared below.
              if(value == null || value.Split(',').Count() < 2)
              {
                if(data.CustomProperties.ContainsKey(propertyName))
                  data.CustomProperties[propertyName] = Tuple.New(ErrorIcon.Info, Resources.INFO_LBMoreClients);
                else
                  data.CustomProperties.Add(propertyName, Tuple.New(ErrorIcon.Info, Resources.INFO_LBMoreClients));

                continue; 
              }
            }
            
            // This applies to every type ordered at or after KeyName, so a value like "a,b" is an
            // error there.
            if (valType.Type >= ValidationType.KeyName && value != null && value.Contains(','))
            {
              if (data.CustomProperties.ContainsKey(propertyName))
                data.CustomProperties[propertyName] = Tuple.New(ErrorIcon.Error, string.Format(Resources.ERROR_InvalidChar, ","));
              else
                data.CustomProperties.Add(propertyName, Tuple.New(ErrorIcon.Error, string.Format(Resources.ERROR_InvalidChar, ",")));
              isDataOk = false;
              continue;
            }

            if (valType.Type >= ValidationType.ActiveClient)
            {
              if (string.IsNullOrEmpty(value))
              {
                if (data.CustomProperties.ContainsKey(propertyName))
                  data.CustomProperties[propertyName] = Tuple.New(ErrorIcon.Error, Resources.ERROR_EmptyName);
                else
                  data.CustomProperties.Add(propertyName, Tuple.New(ErrorIcon.Error, Resources.ERROR_EmptyName));

                isDataOk = false;
                continue;
              }
              // check if the specified name already exist somewhere in the new data entities
              if ((
                    from p in source.FindAllByName(value).Cast<DataEntity>()
                    select p).Count() > 1 )
              {
                // A name that matches more than once anywhere in the list is reported as a
                // duplicate.
                if (data.CustomProperties.ContainsKey(propertyName))
                  data.CustomProperties[propertyName] = Tuple.New(ErrorIcon.Error, string.Format(Resources.ERROR_DuplicatedKey, value));
                else
                  data.CustomProperties.Add(propertyName, Tuple.New(ErrorIcon.Error, string.Format(Resources.ERROR_DuplicatedKey, value)));
                isDataOk = false;
                continue;
              }
            }
          }

          // Reached only when no check fired, so a marker left from an earlier run is dropped.
          if (data.CustomProperties.ContainsKey(propertyName))
            data.CustomProperties.Remove(propertyName);
        }

      }
      return isDataOk;

    }

  }
}
