using System;
using System.Linq;
using PelteDex.Core.TescoSecureEndpoint;
using PelteDex.Services.Tesco;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    [Collection("Services")]
    public class ServicesTescoTests
    {
        [Fact]
        public void TescoLogsInFindsProductsAndChangesTheBasket()
        {
            var tesco = new TescoSearch { Username = "shopper@example.com", Password = "groceries" };

            Assert.True(tesco.Login());
            TescoSearchResponse found = tesco.SearchFoods("milk", 1, 100);
            Product milk = found.Products.Single(p => p.Name.StartsWith("Tesco Whole Milk"));
            milk.NewQuantity = 2;
            Basket basket = tesco.UpdateBasket(new ITescoProduct[] { milk });

            Assert.Equal(3, found.NumProducts);
            Assert.Equal(milk.ProductId, basket.Items.Single().Item.ProductId);
            Assert.Equal(2, basket.Items.Single().Item.Quantity);
        }

        [Fact]
        public void TescoLoginWithAWrongPasswordFails()
        {
            var tesco = new TescoSearch { Username = "shopper@example.com", Password = "wrong" };

            Exception refused = Assert.Throws<Exception>(() => tesco.Login());
            Assert.StartsWith("Login failed", refused.Message);
        }
    }
}
