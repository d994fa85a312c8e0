/*
 * Provides a browse-only data set over V_COMPANY. The constructor turns off insert, delete, modify
 * and copy, keys rows by ORG_ID and sorts by ORG_CODE. Every page style uses the single stylesheet
 * stored through the protected ListXslFile property. GetXslFile returns null until a subclass sets
 * that property.
 */
using System.Data.SqlClient;

using Elderel.Library2.Data;
using Elderel.Library2.Utility;
using Elderel.Library2.Processor.Verification;

namespace Elderel.Model2.Stock2
{
    public class BaseCenterDataSet : XmlDataSet
    {
		private const string CHAR_ORDER_FIELD_NAME = @"ORG_CODE";
        private string fListXslFile;
        private string[] fFieldNames = new string[] {
	"ORG_CODE", 
	"ORG_CODE", 
	"ORG_NAME", 
	"ORG_MANAGER", 
	"ORG_MANAGER_PHONE", 
};
        public BaseCenterDataSet(): base() 
        {
			DisablePage = DisableFunction.Insert | DisableFunction.Delete | DisableFunction.Modify | DisableFunction.Copy;
			TableName = "V_COMPANY";
			KeyFields = "ORG_ID";
			Fields = "*";
			TableInfo.ResolveDataSet = this;
		}
        protected virtual string ListXslFile 
        { 
            get { return this.fListXslFile;  }
            set { this.fListXslFile = value; }
        }
        public override string GetXslFile(PageStyle style, bool isIe)
        {
            return fListXslFile;
        }
        public override string CharOrderFieldName
        {
            get { return CHAR_ORDER_FIELD_NAME; }
        }
        public override string GetOrderFieldName(int index)
        {
            // For example, 4 gives ORG_MANAGER_PHONE, while 5 or 0 gives ORG_CODE.
            if (index < 1 || index >= fFieldNames.Length) return fFieldNames[0];
            return fFieldNames[index];
        }
    }
}
