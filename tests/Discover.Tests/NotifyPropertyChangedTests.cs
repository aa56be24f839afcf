using System.Collections.Generic;
using Discover;
using Xunit;

namespace Discover.Tests
{
    public class NotifyPropertyChangedTests
    {
        private class Model : NotifyPropertyChanged
        {
            private string _name;

            public string Name
            {
                get { return _name; }
                set { _name = value; OnPropertyChanged(); }
            }
        }

        [Fact]
        public void SettingAPropertyRaisesPropertyChangedWithItsName()
        {
            var model = new Model();
            var raised = new List<string>();
            model.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            model.Name = "PrCase";

            Assert.Equal(new[] { "Name" }, raised);
        }
    }
}
