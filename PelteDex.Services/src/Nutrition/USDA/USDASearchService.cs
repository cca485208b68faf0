/*
 * Turns pages of the USDA nutrient database website into PelteDex objects. SearchFoods sends a
 * food query, with an optional food group, to the search list page and parses each results-table
 * row into a USDAFood, then sorts them with a SearchMatchComparer built from the query.
 * GetMeasurements takes a food, requests its detail page by FoodID and reads the nutrient table,
 * building one USDAServiceServing per recognized serving column and filling it with that column's
 * nutrient values. GetNutrition works on an existing CommonFoodServing, copying it, scaling the
 * copy and setting Calories from its Energy nutrient. The static testing flag is the only shared
 * state: it makes both page readers parse page text held in this class instead of calling
 * HttpRequestUtility.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Galrador;
using PelteDex.Shared;
using PelteDex.Shared.USDA;
using PelteDex.Services.USDA;
using HtmlAgilityPack;
using System.Text.RegularExpressions;

namespace PelteDex.Services.Nutrition.USDA {

    /// <summary>
    /// Supplies a system for the retrieval of foods from the USDA nutrient database.
    /// </summary>
    public class USDASearchService {
        #region Constants

        /// <summary>
        /// A property, not a constant, so it is rebuilt from
        /// ServiceConfigurationManager.UsdaServiceUrl on every read. A configured base value
        /// therefore takes effect on the next SearchFoods call without restarting anything here.
        /// The path is appended without a separator, so the configured base must not end in a slash
        /// or the request goes to a doubled-slash path.
        /// </summary>
        public static string ServiceUrlFoods { get { return ServiceConfigurationManager.UsdaServiceUrl + "/ndb/search/list"; } }
        /// <summary>
        /// Ends in a slash because GetMeasurements appends food.FoodID straight onto it. A food
        /// whose FoodID is 2178 is requested at the configured base followed by
        /// "/ndb/foods/show/2178". Removing the trailing slash would glue the ID onto "show" and
        /// produce a different path. Like ServiceUrlFoods, it is re-read from configuration on
        /// every access.
        /// </summary>
        public static string ServiceUrlMeasures { get { return ServiceConfigurationManager.UsdaServiceUrl + "/ndb/foods/show/"; } }
        /// <summary>
        /// Unlike the two properties above, this is a compile-time absolute address that does not
        /// depend on ServiceConfigurationManager, so changing the configured USDA base leaves it
        /// untouched. Because it is const, any other assembly that reads it gets the value baked in
        /// when it was compiled.
        /// </summary>
        public const string ServiceUrlNutrition = @"http://www.nal.usda.gov/fnic/foodcomp/cgi-bin/list_nut_edit.pl";

        #endregion

        #region Static private members

        /// <summary>
        /// Static, so one value applies to every caller and thread in the process. When true,
        /// SearchFoods and GetMeasurements skip HttpRequestUtility.MakeRequest and parse the page
        /// text written inline in each method instead, which also means GetMeasurements never reads
        /// food.FoodID in that mode. When false, as initialized, both methods make a real request.
        /// </summary>
        private static bool testing = false;

        #endregion

        #region Static members

        /// <summary>
        /// Validates the query, requests the search list page, then cuts out the results table body
        /// and parses each row into a USDAFood. Rows that fail to parse are logged to the console
        /// and dropped, so the result may hold fewer foods than the page lists, and it can be empty
        /// without any exception. The returned object is the sorted List built below. A null food
        /// throws NullReferenceException at the Length check before any localized message is
        /// produced. An unknown or empty categoryId is not an error; it just sends an empty food
        /// group filter.
        /// </summary>
        public static IEnumerable<USDAFood> SearchFoods(string food, string categoryId) {
            /*Validate input*/
            if (food.Length == 0) {
                /*Name of Food field cannot be blank*/
                throw new PelteDexException(
                    I18nUtils.GetString("Errors", "FoodNameRequired")
                );
            }
            

            // Runs after the empty check, so a blank query gets the FoodNameRequired message and
            // only lengths 1 and 2 reach this branch. The check counts characters only: three
            // spaces pass and are sent as the search text.
            if (food.Length < 3) {
                /*Name of food must be at least 3 characters long.*/
                String nameOfFood = I18nUtils.GetString("Strings", "NameOfFood");
                // The message is formatted from the localized "NameOfFood" label and the literal
                // "3". That literal must be kept in step with the threshold in the condition
                // above, or users will be told a minimum that differs from the one enforced.
                throw new PelteDexException(
                    I18nUtils.GetString("Errors", "StringTooShortFmt", nameOfFood, "3")
                );
            }

            /*Set up query parameters*/
            Dictionary<string, string> parameters = new Dictionary<string, string>() {
                {"qlookup", food},
                {"quickform", "Go"},
                {"fg", !String.IsNullOrEmpty(categoryId) && USDADatabaseBase.FoodGroupsByID.ContainsKey(categoryId) ? USDADatabaseBase.FoodGroupsByID[categoryId] : String.Empty},
                {"id", String.Empty },
                {"man", String.Empty},
                {"lfacet", String.Empty},
                {"format", String.Empty }
                
            };

            // Holds the whole HTML page as text. Everything after this point works on that text
            // with literal tag markers rather than on a parsed document, so the shape of the page
            // decides the result.
            String webResponse;
            // In testing mode the page text is the literal that follows. Its results table has 25
            // rows and a "53 foods found" message, so this path exercises row parsing and sorting
            // without any network access. In normal mode the parameters dictionary built above is
            // passed to HttpRequestUtility.MakeRequest with ServiceUrlFoods. The fg entry carries
            // the FoodGroupsByID value for the category, not the category ID itself.
            if (testing)
                webResponse = @"
<!DOCTYPE html>
<!--[if lt IE 7 ]> <html lang=""en"" class=""no-js ie6""> <![endif]-->
<!--[if IE 7 ]>    <html lang=""en"" class=""no-js ie7""> <![endif]-->
<!--[if IE 8 ]>    <html lang=""en"" class=""no-js ie8""> <![endif]-->
<!--[if IE 9 ]>    <html lang=""en"" class=""no-js ie9""> <![endif]-->
<!--[if (gt IE 9)|!(IE)]><!--> <html lang=""en"" class=""no-js""><!--<![endif]-->
 
    
<html>
    <head>
        <title>Foods List</title>
        <link rel=""shortcut icon"" href=""/ndb/static/images/favicon.ico"" type=""image/x-icon"" />
    
    
         <link rel=""stylesheet"" href=""/ndb/static/css/main.css"" />
          
         <link rel='stylesheet' type='text/css' href='/ndb/plugins/richui-0.8/css/autocomplete.css' />
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/yahoo-dom-event/yahoo-dom-event.js'></script>
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/connection/connection-min.js'></script>
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/datasource/datasource-min.js'></script>
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/animation/animation-min.js'></script>
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/autocomplete/autocomplete-min.js'></script>
           
      	<script type=""text/JavaScript""> 
		 var _gaq = _gaq || [];
		 // NAL 
		  _gaq.push(['_setAccount', 'UA-00000001-1']);
		  _gaq.push(['_setDomainName', 'nal.usda.gov']);
		  _gaq.push(['_setAllowLinker', true]);
		  _gaq.push(['_trackPageview']);
		 //
		// _gaq.push(['_setAccount', 'UA-00000002-1']);
		//  _gaq.push(['_trackPageview']);
		  // for NDB
		  _gaq.push(['_setAccount', 'UA-00000003-1']);
		  _gaq.push(['_trackPageview']);
			// USDA servers
		  _gaq.push(['_setAccount', 'UA-00000004-3']);
		  _gaq.push(['_setDomainName', 'usda.gov']);
		  _gaq.push(['_setAllowLinker', true]);
		  _gaq.push(['_trackPageview']);
		  //
		  _gaq.push(['a._setAccount', 'UA-00000005-18']);
		  _gaq.push(['a._setDomainName', 'usda.gov']);
		  _gaq.push(['a._setAllowLinker', true]);
		  _gaq.push(['a._trackPageview']);
			//
		  _gaq.push(['b._setAccount', 'UA-00000005-1']);
		  _gaq.push(['b._setDomainName', 'usda.gov']);
		  _gaq.push(['b._setAllowLinker', true]);
		  _gaq.push(['b._trackPageview']);
		 
		  (function() {
		    var ga = document.createElement('script'); ga.type = 
		'text/javascript'; ga.async = true;
		    ga.src = ('https:' == document.location.protocol ? 'https://ssl' : 
		'http://www') + '.google-analytics.com/ga.js';
		    var s = document.getElementsByTagName('script')[0]; 
		s.parentNode.insertBefore(ga, s);
		  })();
	</script> 
      
          
      
       
        <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8""/>
        <meta name=""layout"" content=""main""/>
        
            
          <link rel=""stylesheet"" href=""/ndb/static/css/guiView.css"" />
    
          <script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/yahoo-dom-event/yahoo-dom-event.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/element/element-min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/animation/animation-min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/connection/connection-min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/dragdrop/dragdrop-min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/bundle-bundle_yui-container_head.js"" type=""text/javascript"" ></script>
<link href=""/ndb/static/bundle-bundle_yui-container_head.css"" type=""text/css"" rel=""stylesheet"" media=""screen, projection"" />
<link href=""/ndb/static/plugins/yui-2.8.2.1/js/yui/fonts/fonts-min.css"" type=""text/css"" rel=""stylesheet"" media=""screen, projection"" />
<script src=""/ndb/static/plugins/grails-ui-1.2.3/js/grailsui/grailsui.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/jquery-1.8.0/js/jquery/jquery-1.8.0.min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/bundle-bundle_yui-menu_head.js"" type=""text/javascript"" ></script>
<link href=""/ndb/static/bundle-bundle_yui-menu_head.css"" type=""text/css"" rel=""stylesheet"" media=""screen, projection"" />
<script src=""/ndb/static/bundle-bundle_yui-button_head.js"" type=""text/javascript"" ></script>
<link href=""/ndb/static/bundle-bundle_yui-button_head.css"" type=""text/css"" rel=""stylesheet"" media=""screen, projection"" />

    </head>
   <body class=""yui-skin-sam"">  
   <div class=""section clearfix"" >   
    	<div id=""name-and-slogan"" style=""padding-left:15px;"" >
         <a href=""http://www.ars.usda.gov""><img id=""masthead-map"" usemap=""#masthead-map"" src=""/ndb/static/images/masthead.jpg"" alt=""National Nutrient Database"" border=""0"" /></a>
         <map id=""masthead-map"" name=""masthead-map"">
<area shape=""rect"" coords=""4,2,54,52"" href=""http://www.usda.gov"" alt="""" title=""USDA Website""    />
<area shape=""rect"" coords=""66,1,128,49"" href=""http://www.ars.usda.gov"" alt="""" title=""Agricultural Research Service Website""    />
<area shape=""rect"" coords=""127,0,336,50"" href=""http://www.nal.usda.gov"" alt="""" title=""National Agricultural Library Website""    />
<area shape=""rect"" coords=""470,2,679,52"" href=""http://www.ars.usda.gov/main/site_main.htm?modecode=12-35-45-00"" alt="""" title=""Nutrient Data Laboratory Website""    />
<area shape=""rect"" coords=""702,6,742,47"" href=""http://fnic.nal.usda.gov"" alt="""" title=""Food and Nutrition Information Center Website""    />
</map>
         
         
    </div>
       

			
        </div>
        	<div id='site-slogan'  align='left'>
				National Nutrient Database for Standard Reference<br>Release 25
			</div>
			<div class=""bodywrapper"">
        
		 <div class=""nav"">
          <span class=""menuButton""> <a href=""http://www.ars.usda.gov/main/site_main.htm?modecode=12-35-45-00"" class=""home"" title=""Go the NDL home page"">NDL Home</a></span>
        <span class=""menuButton""><a href=""/ndb/foods/list"" class=""list"" name=""menu-advanced"" title=""Browse the foods list"">Foods List</a></span>
        <span class=""menuButton""><a href=""/ndb/beef/show"" class=""calc"" title=""Use the ground beef calculator"">Ground Beef Calculator</a></span>
        <span class=""menuButton""><a href=""http://www.ars.usda.gov/SP2UserFiles/Place/12354500/Data/SR25/sr25_doc.pdf"" class=""docs"" title=""View and download release documentation"" target=""_help"">SR25 Documentation</a></span>
        <span class=""menuButton""><a href=""/ndb/help/index"" class=""help"" target=""_help"" title=""Read help on how to use the website"">Help</a></span>
       </div>
        
        



  
<html>
    <head>
      
       
        <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8""/>
        <meta name=""layout"" content=""main""/>
        
            
          <link rel=""stylesheet"" href=""/ndb/static/css/guiView.css"" />
    </head>
    
    
       <form action=""/ndb/foods/list"" method=""post"" name=""quickform"" id=""quickform"" >
        	
<div class=""facetnav"">
<div class=""homePagePanel"">
<div class=""panelBody"">
		
          
                
                	
	        			<h1>Food Group</h1>
	        			<p>
	        		
	        			<ul>
		        			
		        				
		        				
		        				<li id=""cat-American Indian/Alaska Native Foods"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype0"" onclick=""submitFacet('American Indian/Alaska Native Foods','fg')"">American Indian/Alaska Native Foods</a> (1)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Baby Foods"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype1"" onclick=""submitFacet('Baby Foods','fg')"">Baby Foods</a> (26)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Baked Products"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype2"" onclick=""submitFacet('Baked Products','fg')"">Baked Products</a> (3)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Beverages"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype3"" onclick=""submitFacet('Beverages','fg')"">Beverages</a> (3)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Breakfast Cereals"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype4"" onclick=""submitFacet('Breakfast Cereals','fg')"">Breakfast Cereals</a> (6)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Fruits and Fruit Juices"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype5"" onclick=""submitFacet('Fruits and Fruit Juices','fg')"">Fruits and Fruit Juices</a> (3)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Legumes and Legume Products"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype6"" onclick=""submitFacet('Legumes and Legume Products','fg')"">Legumes and Legume Products</a> (1)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Snacks"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype7"" onclick=""submitFacet('Snacks','fg')"">Snacks</a> (1)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Sweets"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype8"" onclick=""submitFacet('Sweets','fg')"">Sweets</a> (8)
								
								</li>
							
		        				
		        				
		        				<li id=""cat-Vegetables and Vegetable Products"">
		        				
		        				
									<a  href=""#"" title=""Filter on this term"" id=""dtype9"" onclick=""submitFacet('Vegetables and Vegetable Products','fg')"">Vegetables and Vegetable Products</a> (1)
								
								</li>
													
						</ul>
						
					
				 
				
</div>
</div>
</div>
        <div class=""pageBody"">
        
        <div class=""null"">
            <div id=""searchHelpDialog"">
                <div class=""hd"">Getting started with your search</div>
                <div class=""bd"">
                       
                	<div style=""font-size:.9em;"" id=""helpDiv""></div>   
         		
                </div>
            </div>
        </div>
        <script>
            function init_dlg_searchHelpDialog() {
                // Instantiate the Dialog
                GRAILSUI.searchHelpDialog = new YAHOO.widget.Dialog(""searchHelpDialog"",
                { 'width': '600px',
'class': 'helpDialog',
'draggable': true,
'modal': false,
'fixedcenter': true,
'visible': false,
'params': [],
'constraintoviewport': true,
'buttons': [{'text': 'OK',
handler: function() {this.cancel();},
'isDefault': true}] });
                GRAILSUI.searchHelpDialog.render(document.body);
                
        
            }
            YAHOO.util.Event.onDOMReady(init_dlg_searchHelpDialog);
        </script>
            <h1 >Foods List</h1>
            
           <table style=""border:none;margin-left:250px;"">
           <tr>
           <td>
            <label for ""qlookup"" >Enter one or more terms and click 'Go' for a new search</label>
           </td>
           </tr>
           <tr>
           <td style=""background-color:#f7f7f7"" >
          	<div>
  <input class='searchbox' style='width:450px;border-width:medium;' type='text' id='qlookup' name='qlookup' value='banana' title='Enter search terms' />
  <div class='searchcontainer yui-skin-sam' id='a5670308a2b13ac8b291bcfe3d05bce62'></div>
  <script type='text/javascript'>	var autoCompleteDataSource = new YAHOO.util.XHRDataSource(""/ndb/foods/autosuggest"");
	autoCompleteDataSource.responseType = YAHOO.util.XHRDataSource.TYPE_XML;
	autoCompleteDataSource.responseSchema = {
 resultNode : ""result"", 
 fields : [
 { key: ""name"" }, 
 { key: ""id"" }
]
};
;
	autoComplete = new YAHOO.widget.AutoComplete('qlookup','a5670308a2b13ac8b291bcfe3d05bce62', autoCompleteDataSource);
	autoComplete.queryDelay = 0;
	autoComplete.prehighlightClassName = 'yui-ac-prehighlight';
	autoComplete.useShadow = false;
	autoComplete.minQueryLength = 2;
	autoComplete.typeAhead = false;
	autoComplete.forceSelection = false;
	autoComplete.maxResultsDisplayed = 25;
	autoComplete.shadow = false;
	var itemSelectHandler = function(sType, args) {
		var autoCompleteInstance = args[0];
		var selectedItem = args[1];
		var data = args[2];
		var id = data[1];
		document.location.href = '/ndb/foods/show/' + id;	};
	autoComplete.itemSelectEvent.subscribe(itemSelectHandler);
</script>
</div>
     		</td>
     		<td style=""text-align:right;"">
     		<input type='submit' value='Go' title=""Submit your search"" id='create_submit' class='s2ui_hidden_button' />
     		</td>
     		<td style=""vertical-align:text-middle;"" width=""150""><a href=""/ndb/help/contextHelp/search"" onclick=""jQuery.ajax({type:'POST', url:'/ndb/help/contextHelp/search',success:function(data,textStatus){jQuery('#helpDiv').html(data);},error:function(XMLHttpRequest,textStatus,errorThrown){},complete:function(XMLHttpRequest,textStatus){GRAILSUI.searchHelpDialog.show();}});return false;"" controller=""help"" action=""contextHelp"" id=""search""><img style=""vertical-align:text-bottom;""  src=""/ndb/static/images/skin/help.png"" title=""Tips on how to search"" border=""0"" /></a></span></td>
     		</tr>
           </table>
       		 
           <input type=""hidden"" value="""" name=""id"" id=""id"" />
    		<input type=""hidden"" value="""" name=""fg"" id=""fg"" />
    		<input type=""hidden"" value="""" name=""man"" id=""man"" />
    		<input type=""hidden"" value="""" name=""lfacet"" id=""lfacet"" />
    		<input type=""hidden"" value="""" name=""format"" id=""format"" />
     		<div class=""message-left"">
            
	          53 foods found:&nbsp;
	      
	      Click on a food name to view details
	      </div>
     		
            <div class=""list-left"" >
                <table>
                    <thead>
                        <tr>
                            <th class=""sortable sorted asc"" ><a href=""/ndb/foods/list?format=&amp;count=&amp;max=25&amp;sort=ndb&amp;fg=&amp;man=&amp;lfacet=&amp;qlookup=banana&amp;order=desc"">NDB No.</a></th>
                        	<th class=""sortable sorted asc"" ><a href=""/ndb/foods/list?format=&amp;count=&amp;max=25&amp;sort=fd_s&amp;fg=&amp;man=&amp;lfacet=&amp;qlookup=banana&amp;order=desc"">Description</a></th>
                        	<th class=""sortable sorted asc"" ><a href=""/ndb/foods/list?format=&amp;count=&amp;max=25&amp;sort=fg&amp;fg=&amp;man=&amp;lfacet=&amp;qlookup=banana&amp;order=desc"">Food Group</a></th>
                        </tr>
                    </thead>
                    <tbody>
                    
	   				
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/2179?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">09041</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/2179?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Bananas, dehydrated, or banana powder</a>
	                        	</td>
	                            <td>Fruits and Fruit Juices</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/2178?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">09040</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/2178?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Bananas, raw</a>
	                        	</td>
	                            <td>Fruits and Fruit Juices</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/3566?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">11976</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/3566?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Pepper, banana, raw</a>
	                        	</td>
	                            <td>Vegetables and Vegetable Products</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/6123?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">19400</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/6123?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Snacks, banana chips</a>
	                        	</td>
	                            <td>Snacks</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/392?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03167</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/392?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, apple-banana juice</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/401?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03176</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/401?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, juice, orange and banana</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/8164?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">43546</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/8164?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, banana no tapioca, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/7812?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">35132</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/7812?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Melon, banana (Navajo)</a>
	                        	</td>
	                            <td>American Indian/Alaska Native Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/399?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03174</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/399?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, juice, orange and apple and banana</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/463?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03293</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/463?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, plums, bananas and rice, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/8037?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">43004</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/8037?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, dessert, banana pudding, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/8161?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">43539</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/8161?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, dessert, banana yogurt, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/8165?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">43550</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/8165?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, banana apple dessert, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/4824?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">16259</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/4824?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">SILK Banana-Strawberry soy Yogurt</a>
	                        	</td>
	                            <td>Legumes and Legume Products</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/6074?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">19318</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/6074?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Puddings, banana, dry mix, instant</a>
	                        	</td>
	                            <td>Sweets</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/6076?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">19320</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/6076?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Puddings, banana, dry mix, regular</a>
	                        	</td>
	                            <td>Sweets</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/359?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03129</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/359?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, fruit, bananas with tapioca, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/375?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03147</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/375?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, fruit, applesauce with banana, junior</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/381?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03156</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/381?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, fruit, bananas and pineapple with tapioca, junior</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/382?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03157</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/382?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, fruit, bananas and pineapple with tapioca, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/388?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03163</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/388?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, fruit, bananas with apples and pears, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/408?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03186</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/408?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, cereal, mixed, with bananas, dry</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/409?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03187</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/409?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, cereal, mixed, with applesauce and bananas, strained</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""even"">
	                            <td><a href=""/ndb/foods/show/410?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03188</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/410?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, cereal, mixed, with applesauce and bananas, junior</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
		   				<tr class=""odd"">
	                            <td><a href=""/ndb/foods/show/412?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">03190</a></td>
	                        	<td>
	                            <a href=""/ndb/foods/show/412?fg=&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max=25&amp;offset=&amp;sort=&amp;qlookup=banana"" title=""Click to view reports for this food"">Babyfood, cereal, oatmeal, with bananas, dry</a>
	                        	</td>
	                            <td>Baby Foods</td>
	                        </tr>
                     
                         
                    
                    </tbody>
                </table>
            </div>
            <div class=""paginateButtons"">
                <span class=""currentStep"">1</span><a href=""/ndb/foods/list?format=&amp;count=&amp;max=25&amp;sort=&amp;fg=&amp;man=&amp;lfacet=&amp;qlookup=banana&amp;offset=25"" class=""step"">2</a><a href=""/ndb/foods/list?format=&amp;count=&amp;max=25&amp;sort=&amp;fg=&amp;man=&amp;lfacet=&amp;qlookup=banana&amp;offset=50"" class=""step"">3</a><a href=""/ndb/foods/list?format=&amp;count=&amp;max=25&amp;sort=&amp;fg=&amp;man=&amp;lfacet=&amp;qlookup=banana&amp;offset=25"" class=""nextLink"">Next</a>
            </div>
            
            
        </div>
     	</form>
</html>

        <script src=""/ndb/static/js/application.js"" type=""text/javascript"" ></script>

        <div class=""footer"">
        National Nutrient Database for Standard Reference<br>Release 25
			&nbsp;&nbsp;Software v.1.2 11-19-2012
		</div>
        </div>
    </body>
</html>
";
            else
                webResponse = HttpRequestUtility.MakeRequest(ServiceUrlFoods, parameters);

            // Collects only rows that parse without throwing. Its order at this point is page
            // order, and it is replaced by the comparer's order before returning.
            List<USDAFood> foods = new List<USDAFood>();

            // StringParser.Parse is given the opening and closing tbody tags and the whole page.
            // Its result is treated as the body of the results table. On the search page there is
            // a single tbody, holding the food rows, so the table header with its sort links is
            // not part of what follows.
            string tableBody = StringParser.Parse(@"<tbody>", @"</tbody>", webResponse);

            // The opening marker is "<tr" with no closing bracket on purpose. Every row on the
            // page carries a class attribute, as in <tr class="odd">, so a marker of "<tr>" would
            // match none of them. Each item produced is one row's markup, which for the search
            // page holds an NDB number link, a description link and a food group cell.
            IEnumerable<string> foodItems = StringParser.ParseItemsList(@"<tr", @"</tr>", tableBody);
            // Iterates rows in page order. Each row is handled on its own, so one malformed row
            // cannot stop the rest from being read.
            foreach (String foodHTML in foodItems ) {
                // The try covers both decoding and parsing of a single row. Any exception type is
                // caught, so errors from USDAUtils surface only as console output and never reach
                // the caller.
                try {
                    var bodyHtml = foodHTML;
                    // Entities are decoded before parsing. In the page the links carry "&amp;"
                    // between query parameters and descriptions may carry entities, so
                    // USDAUtils.ParseFoodIDStringv25 receives plain characters rather than escaped
                    // ones. The v25 in the method name is all this code states about the row
                    // layout it accepts; changes to the row markup are handled there, not here.
                    foods.Add(USDAUtils.ParseFoodIDStringv25(HtmlUtils.HtmlDecode(bodyHtml)));
                }
                catch (Exception e) {
                    // Writes the raw, undecoded row markup and the exception message to standard
                    // output and moves on to the next row. Nothing is rethrown and no count of
                    // skipped rows is kept, so a caller cannot tell a dropped row from a result
                    // that was never on the page.
                    System.Console.WriteLine(foodHTML + "\n" + e.Message);
                }
            }
            // Sorts the list in place with a comparer built from the original query text, not from
            // the decoded rows. List.Sort is not stable, so foods the comparer rates equal may not
            // keep the order the website returned them in.
            foods.Sort(new SearchMatchComparer(food));
            // Only the single page fetched is parsed. The pagination links in the page, such as
            // the offset=25 step, are not followed, so for the "banana" page this returns at most
            // the 25 rows shown, not all 53 foods the page reports.
            return foods;
        }

        /// <summary>
        /// Builds the household-measure servings for one food from its detail page. Columns are
        /// identified from the table header: a header cell with more than one child node counts as
        /// a serving column. A serving object for a column is created only while the first
        /// processed body row is read. Every later row adds its numeric cell in that column as a
        /// nutrient of that serving. Columns whose header cannot be read yield no serving. The
        /// result is the collection of values of a dictionary keyed by column index.
        /// </summary>
        public static IEnumerable<USDAServiceServing> GetMeasurements(USDAFood food) {
            // The request is a GET with an empty parameter list, and the food's ID is concatenated
            // onto ServiceUrlMeasures. food.FoodID is evaluated only in the non-testing branch, so
            // a null food throws there but not in testing mode. The inline page is a detail page
            // whose table has a per-100g column and eight household-measure columns.
            var webResponse = testing ? 
            @"
<!DOCTYPE html>
<!--[if lt IE 7 ]> <html lang=""en"" class=""no-js ie6""> <![endif]-->
<!--[if IE 7 ]>    <html lang=""en"" class=""no-js ie7""> <![endif]-->
<!--[if IE 8 ]>    <html lang=""en"" class=""no-js ie8""> <![endif]-->
<!--[if IE 9 ]>    <html lang=""en"" class=""no-js ie9""> <![endif]-->
<!--[if (gt IE 9)|!(IE)]><!--> <html lang=""en"" class=""no-js""><!--<![endif]-->
 
    
<html>
    <head>
        <title>Show Foods</title>
        <link rel=""shortcut icon"" href=""/ndb/static/images/favicon.ico"" type=""image/x-icon"" />
    
    
         <link rel=""stylesheet"" href=""/ndb/static/css/main.css"" />
          
         <link rel='stylesheet' type='text/css' href='/ndb/plugins/richui-0.8/css/autocomplete.css' />
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/yahoo-dom-event/yahoo-dom-event.js'></script>
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/connection/connection-min.js'></script>
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/datasource/datasource-min.js'></script>
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/animation/animation-min.js'></script>
<script type='text/javascript' src='/ndb/plugins/richui-0.8/js/yui/autocomplete/autocomplete-min.js'></script>
           
      	<script type=""text/JavaScript""> 
		 var _gaq = _gaq || [];
		 // NAL 
		  _gaq.push(['_setAccount', 'UA-00000001-1']);
		  _gaq.push(['_setDomainName', 'nal.usda.gov']);
		  _gaq.push(['_setAllowLinker', true]);
		  _gaq.push(['_trackPageview']);
		 //
		// _gaq.push(['_setAccount', 'UA-00000002-1']);
		//  _gaq.push(['_trackPageview']);
		  // for NDB
		  _gaq.push(['_setAccount', 'UA-00000003-1']);
		  _gaq.push(['_trackPageview']);
			// USDA servers
		  _gaq.push(['_setAccount', 'UA-00000004-3']);
		  _gaq.push(['_setDomainName', 'usda.gov']);
		  _gaq.push(['_setAllowLinker', true]);
		  _gaq.push(['_trackPageview']);
		  //
		  _gaq.push(['a._setAccount', 'UA-00000005-18']);
		  _gaq.push(['a._setDomainName', 'usda.gov']);
		  _gaq.push(['a._setAllowLinker', true]);
		  _gaq.push(['a._trackPageview']);
			//
		  _gaq.push(['b._setAccount', 'UA-00000005-1']);
		  _gaq.push(['b._setDomainName', 'usda.gov']);
		  _gaq.push(['b._setAllowLinker', true]);
		  _gaq.push(['b._trackPageview']);
		 
		  (function() {
		    var ga = document.createElement('script'); ga.type = 
		'text/javascript'; ga.async = true;
		    ga.src = ('https:' == document.location.protocol ? 'https://ssl' : 
		'http://www') + '.google-analytics.com/ga.js';
		    var s = document.getElementsByTagName('script')[0]; 
		s.parentNode.insertBefore(ga, s);
		  })();
	</script> 
      
          
        <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8""/>
        <meta name=""layout"" content=""main""/>
        
        
       
		

      
    
          <script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/yahoo-dom-event/yahoo-dom-event.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/element/element-min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/animation/animation-min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/connection/connection-min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/yui-2.8.2.1/js/yui/dragdrop/dragdrop-min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/bundle-bundle_yui-container_head.js"" type=""text/javascript"" ></script>
<link href=""/ndb/static/bundle-bundle_yui-container_head.css"" type=""text/css"" rel=""stylesheet"" media=""screen, projection"" />
<link href=""/ndb/static/plugins/yui-2.8.2.1/js/yui/fonts/fonts-min.css"" type=""text/css"" rel=""stylesheet"" media=""screen, projection"" />
<script src=""/ndb/static/plugins/grails-ui-1.2.3/js/grailsui/grailsui.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/plugins/jquery-1.8.0/js/jquery/jquery-1.8.0.min.js"" type=""text/javascript"" ></script>
<script src=""/ndb/static/bundle-bundle_yui-menu_head.js"" type=""text/javascript"" ></script>
<link href=""/ndb/static/bundle-bundle_yui-menu_head.css"" type=""text/css"" rel=""stylesheet"" media=""screen, projection"" />
<script src=""/ndb/static/bundle-bundle_yui-button_head.js"" type=""text/javascript"" ></script>
<link href=""/ndb/static/bundle-bundle_yui-button_head.css"" type=""text/css"" rel=""stylesheet"" media=""screen, projection"" />

    </head>
   <body class=""yui-skin-sam"">  
   <div class=""section clearfix"" >   
    	<div id=""name-and-slogan"" style=""padding-left:15px;"" >
         <a href=""http://www.ars.usda.gov""><img id=""masthead-map"" usemap=""#masthead-map"" src=""/ndb/static/images/masthead.jpg"" alt=""National Nutrient Database"" border=""0"" /></a>
         <map id=""masthead-map"" name=""masthead-map"">
<area shape=""rect"" coords=""4,2,54,52"" href=""http://www.usda.gov"" alt="""" title=""USDA Website""    />
<area shape=""rect"" coords=""66,1,128,49"" href=""http://www.ars.usda.gov"" alt="""" title=""Agricultural Research Service Website""    />
<area shape=""rect"" coords=""127,0,336,50"" href=""http://www.nal.usda.gov"" alt="""" title=""National Agricultural Library Website""    />
<area shape=""rect"" coords=""470,2,679,52"" href=""http://www.ars.usda.gov/main/site_main.htm?modecode=12-35-45-00"" alt="""" title=""Nutrient Data Laboratory Website""    />
<area shape=""rect"" coords=""702,6,742,47"" href=""http://fnic.nal.usda.gov"" alt="""" title=""Food and Nutrition Information Center Website""    />
</map>
         
         
    </div>
       

			
        </div>
        	<div id='site-slogan'  align='left'>
				National Nutrient Database for Standard Reference<br>Release 25
			</div>
			<div class=""bodywrapper"">
        
		 <div class=""nav"">
          <span class=""menuButton""> <a href=""http://www.ars.usda.gov/main/site_main.htm?modecode=12-35-45-00"" class=""home"" title=""Go the NDL home page"">NDL Home</a></span>
        <span class=""menuButton""><a href=""/ndb/foods/list"" class=""list"" name=""menu-advanced"" title=""Browse the foods list"">Foods List</a></span>
        <span class=""menuButton""><a href=""/ndb/beef/show"" class=""calc"" title=""Use the ground beef calculator"">Ground Beef Calculator</a></span>
        <span class=""menuButton""><a href=""http://www.ars.usda.gov/SP2UserFiles/Place/12354500/Data/SR25/sr25_doc.pdf"" class=""docs"" title=""View and download release documentation"" target=""_help"">SR25 Documentation</a></span>
        <span class=""menuButton""><a href=""/ndb/help/index"" class=""help"" target=""_help"" title=""Read help on how to use the website"">Help</a></span>
       </div>
        
        
    
     <div id=""view-name"">Basic Report</div>
        
        <div class=""body"">
            <h1>Nutrient data for 09040, Bananas, raw
            
         	
              </h1>
             <div class=""menuButton"" >
            <a href=""/ndb/foods/list?fg=&amp;man=&amp;lfacet=&amp;count=&amp;max=&amp;sort=&amp;qlookup=&amp;offset=&amp;format=Abridged&amp;new="" name=""search"" class=""previous"" title=""Return to results list"">Return to Search Results</a><script type='text/javascript'> var myTooltip = new YAHOO.widget.Tooltip(""myTooltip"", { context:""null"" } );</script>
           
            
           
            	<a href=""/ndb/foods/show/2178?fg=&amp;man=&amp;lfacet=&amp;count=&amp;max=&amp;sort=&amp;qlookup=&amp;offset=&amp;format=Full&amp;new="" name=""full"" title=""View Full Report"">Full Report (All Nutrients)</a><script type='text/javascript'> var myTooltip = new YAHOO.widget.Tooltip(""myTooltip"", { context:""null"" } );</script>
          	
          	 
            	 <a href=""/ndb/foods/show/2178?fg=&amp;man=&amp;lfacet=&amp;count=&amp;max=&amp;sort=&amp;qlookup=&amp;offset=&amp;format=Stats&amp;new="" name=""stats"" title=""View Statistics Report"">Statistics Report</a><script type='text/javascript'> var myTooltip = new YAHOO.widget.Tooltip(""myTooltip"", { context:""null"" } );</script>
            
            </div>
            
            
            <div class=""dialog"">
            
                
        <div class=""null"">
            <div id=""measuresHelpDialog"">
                <div class=""hd"">Modifying household measures</div>
                <div class=""bd"">
                       
                	<div id=""helpDiv""></div>   
         		
                </div>
            </div>
        </div>
        <script>
            function init_dlg_measuresHelpDialog() {
                // Instantiate the Dialog
                GRAILSUI.measuresHelpDialog = new YAHOO.widget.Dialog(""measuresHelpDialog"",
                { 'width': '600px',
'class': 'helpDialog',
'draggable': true,
'modal': false,
'fixedcenter': true,
'visible': false,
'params': [],
'constraintoviewport': true,
'buttons': [{'text': 'OK',
handler: function() {this.cancel();},
'isDefault': true}] });
                GRAILSUI.measuresHelpDialog.render(document.body);
                
        
            }
            YAHOO.util.Event.onDOMReady(init_dlg_measuresHelpDialog);
        </script>
                
                  
               <!--  NUTRIENT DATA TABLE -->
               <form action=""/ndb/foods/show/2178"" method=""get"" >
               <input type=""hidden"" name=""fg"" value="""" id=""fg"" />
               <input type=""hidden"" name=""man"" value="""" id=""man"" />
               <input type=""hidden"" name=""lfacet"" value="""" id=""lfacet"" />
               <input type=""hidden"" name=""count"" value="""" id=""count"" />
               <input type=""hidden"" name=""max"" value="""" id=""max"" />
               <input type=""hidden"" name=""qlookup"" value="""" id=""qlookup"" />
               <input type=""hidden"" name=""offset"" value="""" id=""offset"" />
               <input type=""hidden"" name=""sort"" value="""" id=""sort"" />
               <input type=""hidden"" name=""format"" value=""Abridged"" id=""format"" />
               
               
              		<div class=""nutlist"">
              		
              	
              	<p style=""font-style:italic;font-size:.8em"">Nutrient values and weights are for edible portion</p>
              	
						
	<table>
                <thead>
                
                <tr><td colspan=""13"" style=""vertical-align:middle;text-align:center;height:2em;"" class=""buttons""><input type=""submit"" name=""_action_show"" value=""Apply Changes"" class=""calc"" title=""Click to recalculate measures"" id=""2178"" /><a href=""/ndb/help/contextHelp/measures"" onclick=""jQuery.ajax({type:'POST', url:'/ndb/help/contextHelp/measures',success:function(data,textStatus){jQuery('#helpDiv').html(data);},error:function(XMLHttpRequest,textStatus,errorThrown){},complete:function(XMLHttpRequest,textStatus){GRAILSUI.measuresHelpDialog.show();}});return false;"" controller=""help"" action=""contextHelp"" id=""measures""><img  title=""Click for more information on calculating household measures"" src=""/ndb/static/images/skin/help.png"" alt=""Help"" border=""0"" style=""vertical-align:middle""/></a></span></td></tr>
                <th style=""vertical-align:middle"">Nutrient</th>
				<th style=""vertical-align:middle"" >Unit</th>
                <th style=""vertical-align:middle""><input type=""text"" name=""Qv"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1"" id=""Qv"" /><br/>Value per 100.0g</th>
                
                


  <th style=""width:130px;line-height:1.2em;text-align:center"">
  	<input type=""text"" name=""Q4048"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1.0"" id=""Q4048"" />
  	<br>
  	
  	cup, mashed
  	<br>225g
  	<!--
  	-->
  	</th>


  <th style=""width:130px;line-height:1.2em;text-align:center"">
  	<input type=""text"" name=""Q4049"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1.0"" id=""Q4049"" />
  	<br>
  	
  	cup, sliced
  	<br>150g
  	<!--
  	-->
  	</th>


  <th style=""width:130px;line-height:1.2em;text-align:center"">
  	<input type=""text"" name=""Q4050"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1.0"" id=""Q4050"" />
  	<br>
  	
  	extra small (less than 6"" long)
  	<br>81g
  	<!--
  	-->
  	</th>


  <th style=""width:130px;line-height:1.2em;text-align:center"">
  	<input type=""text"" name=""Q4051"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1.0"" id=""Q4051"" />
  	<br>
  	
  	small (6"" to 6-7/8"" long)
  	<br>101g
  	<!--
  	-->
  	</th>


  <th style=""width:130px;line-height:1.2em;text-align:center"">
  	<input type=""text"" name=""Q4052"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1.0"" id=""Q4052"" />
  	<br>
  	
  	medium (7"" to 7-7/8"" long)
  	<br>118g
  	<!--
  	-->
  	</th>


  <th style=""width:130px;line-height:1.2em;text-align:center"">
  	<input type=""text"" name=""Q4053"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1.0"" id=""Q4053"" />
  	<br>
  	
  	large (8"" to 8-7/8"" long)
  	<br>136g
  	<!--
  	-->
  	</th>


  <th style=""width:130px;line-height:1.2em;text-align:center"">
  	<input type=""text"" name=""Q4054"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1.0"" id=""Q4054"" />
  	<br>
  	
  	extra large (9"" or longer)
  	<br>152g
  	<!--
  	-->
  	</th>


  <th style=""width:130px;line-height:1.2em;text-align:center"">
  	<input type=""text"" name=""Q4055"" style=""width:30px;text-align:right;border-style:inset;height:15px"" maxlength=""5"" value=""1.0"" id=""Q4055"" />
  	<br>
  	
  	NLEA serving
  	<br>126g
  	<!--
  	-->
  	</th>

                </thead>
                <tbody>
               
                <tr class=""even"" >
                <td style=""font-weight:bold"" colspan=""13"" bgcolor=""#dddddd"" >Proximates</td>
                </tr>
                	
                	
	                	<tr class=""odd"">
	                	<td >Water
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">74.91</td>
		               
	                	
	                		<td style=""text-align:right;"">168.55</td>
	                	
	                		<td style=""text-align:right;"">112.36</td>
	                	
	                		<td style=""text-align:right;"">60.68</td>
	                	
	                		<td style=""text-align:right;"">75.66</td>
	                	
	                		<td style=""text-align:right;"">88.39</td>
	                	
	                		<td style=""text-align:right;"">101.88</td>
	                	
	                		<td style=""text-align:right;"">113.86</td>
	                	
	                		<td style=""text-align:right;"">94.39</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Energy
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">kcal</td>
	                	<td style=""text-align:right;"">89</td>
		               
	                	
	                		<td style=""text-align:right;"">200</td>
	                	
	                		<td style=""text-align:right;"">134</td>
	                	
	                		<td style=""text-align:right;"">72</td>
	                	
	                		<td style=""text-align:right;"">90</td>
	                	
	                		<td style=""text-align:right;"">105</td>
	                	
	                		<td style=""text-align:right;"">121</td>
	                	
	                		<td style=""text-align:right;"">135</td>
	                	
	                		<td style=""text-align:right;"">112</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Protein
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">1.09</td>
		               
	                	
	                		<td style=""text-align:right;"">2.45</td>
	                	
	                		<td style=""text-align:right;"">1.64</td>
	                	
	                		<td style=""text-align:right;"">0.88</td>
	                	
	                		<td style=""text-align:right;"">1.10</td>
	                	
	                		<td style=""text-align:right;"">1.29</td>
	                	
	                		<td style=""text-align:right;"">1.48</td>
	                	
	                		<td style=""text-align:right;"">1.66</td>
	                	
	                		<td style=""text-align:right;"">1.37</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Total lipid (fat)
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">0.33</td>
		               
	                	
	                		<td style=""text-align:right;"">0.74</td>
	                	
	                		<td style=""text-align:right;"">0.50</td>
	                	
	                		<td style=""text-align:right;"">0.27</td>
	                	
	                		<td style=""text-align:right;"">0.33</td>
	                	
	                		<td style=""text-align:right;"">0.39</td>
	                	
	                		<td style=""text-align:right;"">0.45</td>
	                	
	                		<td style=""text-align:right;"">0.50</td>
	                	
	                		<td style=""text-align:right;"">0.42</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Carbohydrate, by difference
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">22.84</td>
		               
	                	
	                		<td style=""text-align:right;"">51.39</td>
	                	
	                		<td style=""text-align:right;"">34.26</td>
	                	
	                		<td style=""text-align:right;"">18.50</td>
	                	
	                		<td style=""text-align:right;"">23.07</td>
	                	
	                		<td style=""text-align:right;"">26.95</td>
	                	
	                		<td style=""text-align:right;"">31.06</td>
	                	
	                		<td style=""text-align:right;"">34.72</td>
	                	
	                		<td style=""text-align:right;"">28.78</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Fiber, total dietary
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">2.6</td>
		               
	                	
	                		<td style=""text-align:right;"">5.8</td>
	                	
	                		<td style=""text-align:right;"">3.9</td>
	                	
	                		<td style=""text-align:right;"">2.1</td>
	                	
	                		<td style=""text-align:right;"">2.6</td>
	                	
	                		<td style=""text-align:right;"">3.1</td>
	                	
	                		<td style=""text-align:right;"">3.5</td>
	                	
	                		<td style=""text-align:right;"">4.0</td>
	                	
	                		<td style=""text-align:right;"">3.3</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Sugars, total
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">12.23</td>
		               
	                	
	                		<td style=""text-align:right;"">27.52</td>
	                	
	                		<td style=""text-align:right;"">18.34</td>
	                	
	                		<td style=""text-align:right;"">9.91</td>
	                	
	                		<td style=""text-align:right;"">12.35</td>
	                	
	                		<td style=""text-align:right;"">14.43</td>
	                	
	                		<td style=""text-align:right;"">16.63</td>
	                	
	                		<td style=""text-align:right;"">18.59</td>
	                	
	                		<td style=""text-align:right;"">15.41</td>
	                	
	                	
	                	</tr>
                	
               		 
               	
                <tr class=""even"" >
                <td style=""font-weight:bold"" colspan=""13"" bgcolor=""#dddddd"" >Minerals</td>
                </tr>
                	
                	
	                	<tr class=""odd"">
	                	<td >Calcium, Ca
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">5</td>
		               
	                	
	                		<td style=""text-align:right;"">11</td>
	                	
	                		<td style=""text-align:right;"">8</td>
	                	
	                		<td style=""text-align:right;"">4</td>
	                	
	                		<td style=""text-align:right;"">5</td>
	                	
	                		<td style=""text-align:right;"">6</td>
	                	
	                		<td style=""text-align:right;"">7</td>
	                	
	                		<td style=""text-align:right;"">8</td>
	                	
	                		<td style=""text-align:right;"">6</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Iron, Fe
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0.26</td>
		               
	                	
	                		<td style=""text-align:right;"">0.58</td>
	                	
	                		<td style=""text-align:right;"">0.39</td>
	                	
	                		<td style=""text-align:right;"">0.21</td>
	                	
	                		<td style=""text-align:right;"">0.26</td>
	                	
	                		<td style=""text-align:right;"">0.31</td>
	                	
	                		<td style=""text-align:right;"">0.35</td>
	                	
	                		<td style=""text-align:right;"">0.40</td>
	                	
	                		<td style=""text-align:right;"">0.33</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Magnesium, Mg
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">27</td>
		               
	                	
	                		<td style=""text-align:right;"">61</td>
	                	
	                		<td style=""text-align:right;"">40</td>
	                	
	                		<td style=""text-align:right;"">22</td>
	                	
	                		<td style=""text-align:right;"">27</td>
	                	
	                		<td style=""text-align:right;"">32</td>
	                	
	                		<td style=""text-align:right;"">37</td>
	                	
	                		<td style=""text-align:right;"">41</td>
	                	
	                		<td style=""text-align:right;"">34</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Phosphorus, P
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">22</td>
		               
	                	
	                		<td style=""text-align:right;"">50</td>
	                	
	                		<td style=""text-align:right;"">33</td>
	                	
	                		<td style=""text-align:right;"">18</td>
	                	
	                		<td style=""text-align:right;"">22</td>
	                	
	                		<td style=""text-align:right;"">26</td>
	                	
	                		<td style=""text-align:right;"">30</td>
	                	
	                		<td style=""text-align:right;"">33</td>
	                	
	                		<td style=""text-align:right;"">28</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Potassium, K
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">358</td>
		               
	                	
	                		<td style=""text-align:right;"">806</td>
	                	
	                		<td style=""text-align:right;"">537</td>
	                	
	                		<td style=""text-align:right;"">290</td>
	                	
	                		<td style=""text-align:right;"">362</td>
	                	
	                		<td style=""text-align:right;"">422</td>
	                	
	                		<td style=""text-align:right;"">487</td>
	                	
	                		<td style=""text-align:right;"">544</td>
	                	
	                		<td style=""text-align:right;"">451</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Sodium, Na
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">1</td>
		               
	                	
	                		<td style=""text-align:right;"">2</td>
	                	
	                		<td style=""text-align:right;"">2</td>
	                	
	                		<td style=""text-align:right;"">1</td>
	                	
	                		<td style=""text-align:right;"">1</td>
	                	
	                		<td style=""text-align:right;"">1</td>
	                	
	                		<td style=""text-align:right;"">1</td>
	                	
	                		<td style=""text-align:right;"">2</td>
	                	
	                		<td style=""text-align:right;"">1</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Zinc, Zn
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0.15</td>
		               
	                	
	                		<td style=""text-align:right;"">0.34</td>
	                	
	                		<td style=""text-align:right;"">0.22</td>
	                	
	                		<td style=""text-align:right;"">0.12</td>
	                	
	                		<td style=""text-align:right;"">0.15</td>
	                	
	                		<td style=""text-align:right;"">0.18</td>
	                	
	                		<td style=""text-align:right;"">0.20</td>
	                	
	                		<td style=""text-align:right;"">0.23</td>
	                	
	                		<td style=""text-align:right;"">0.19</td>
	                	
	                	
	                	</tr>
                	
               		 
               	
                <tr class=""even"" >
                <td style=""font-weight:bold"" colspan=""13"" bgcolor=""#dddddd"" >Vitamins</td>
                </tr>
                	
                	
	                	<tr class=""odd"">
	                	<td >Vitamin C, total ascorbic acid
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">8.7</td>
		               
	                	
	                		<td style=""text-align:right;"">19.6</td>
	                	
	                		<td style=""text-align:right;"">13.0</td>
	                	
	                		<td style=""text-align:right;"">7.0</td>
	                	
	                		<td style=""text-align:right;"">8.8</td>
	                	
	                		<td style=""text-align:right;"">10.3</td>
	                	
	                		<td style=""text-align:right;"">11.8</td>
	                	
	                		<td style=""text-align:right;"">13.2</td>
	                	
	                		<td style=""text-align:right;"">11.0</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Thiamin
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0.031</td>
		               
	                	
	                		<td style=""text-align:right;"">0.070</td>
	                	
	                		<td style=""text-align:right;"">0.047</td>
	                	
	                		<td style=""text-align:right;"">0.025</td>
	                	
	                		<td style=""text-align:right;"">0.031</td>
	                	
	                		<td style=""text-align:right;"">0.037</td>
	                	
	                		<td style=""text-align:right;"">0.042</td>
	                	
	                		<td style=""text-align:right;"">0.047</td>
	                	
	                		<td style=""text-align:right;"">0.039</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Riboflavin
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0.073</td>
		               
	                	
	                		<td style=""text-align:right;"">0.164</td>
	                	
	                		<td style=""text-align:right;"">0.109</td>
	                	
	                		<td style=""text-align:right;"">0.059</td>
	                	
	                		<td style=""text-align:right;"">0.074</td>
	                	
	                		<td style=""text-align:right;"">0.086</td>
	                	
	                		<td style=""text-align:right;"">0.099</td>
	                	
	                		<td style=""text-align:right;"">0.111</td>
	                	
	                		<td style=""text-align:right;"">0.092</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Niacin
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0.665</td>
		               
	                	
	                		<td style=""text-align:right;"">1.496</td>
	                	
	                		<td style=""text-align:right;"">0.998</td>
	                	
	                		<td style=""text-align:right;"">0.539</td>
	                	
	                		<td style=""text-align:right;"">0.672</td>
	                	
	                		<td style=""text-align:right;"">0.785</td>
	                	
	                		<td style=""text-align:right;"">0.904</td>
	                	
	                		<td style=""text-align:right;"">1.011</td>
	                	
	                		<td style=""text-align:right;"">0.838</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Vitamin B-6
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0.367</td>
		               
	                	
	                		<td style=""text-align:right;"">0.826</td>
	                	
	                		<td style=""text-align:right;"">0.550</td>
	                	
	                		<td style=""text-align:right;"">0.297</td>
	                	
	                		<td style=""text-align:right;"">0.371</td>
	                	
	                		<td style=""text-align:right;"">0.433</td>
	                	
	                		<td style=""text-align:right;"">0.499</td>
	                	
	                		<td style=""text-align:right;"">0.558</td>
	                	
	                		<td style=""text-align:right;"">0.462</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Folate, DFE
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">µg</td>
	                	<td style=""text-align:right;"">20</td>
		               
	                	
	                		<td style=""text-align:right;"">45</td>
	                	
	                		<td style=""text-align:right;"">30</td>
	                	
	                		<td style=""text-align:right;"">16</td>
	                	
	                		<td style=""text-align:right;"">20</td>
	                	
	                		<td style=""text-align:right;"">24</td>
	                	
	                		<td style=""text-align:right;"">27</td>
	                	
	                		<td style=""text-align:right;"">30</td>
	                	
	                		<td style=""text-align:right;"">25</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Vitamin B-12
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">µg</td>
	                	<td style=""text-align:right;"">0.00</td>
		               
	                	
	                		<td style=""text-align:right;"">0.00</td>
	                	
	                		<td style=""text-align:right;"">0.00</td>
	                	
	                		<td style=""text-align:right;"">0.00</td>
	                	
	                		<td style=""text-align:right;"">0.00</td>
	                	
	                		<td style=""text-align:right;"">0.00</td>
	                	
	                		<td style=""text-align:right;"">0.00</td>
	                	
	                		<td style=""text-align:right;"">0.00</td>
	                	
	                		<td style=""text-align:right;"">0.00</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Vitamin A, RAE
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">µg</td>
	                	<td style=""text-align:right;"">3</td>
		               
	                	
	                		<td style=""text-align:right;"">7</td>
	                	
	                		<td style=""text-align:right;"">4</td>
	                	
	                		<td style=""text-align:right;"">2</td>
	                	
	                		<td style=""text-align:right;"">3</td>
	                	
	                		<td style=""text-align:right;"">4</td>
	                	
	                		<td style=""text-align:right;"">4</td>
	                	
	                		<td style=""text-align:right;"">5</td>
	                	
	                		<td style=""text-align:right;"">4</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Vitamin A, IU
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">IU</td>
	                	<td style=""text-align:right;"">64</td>
		               
	                	
	                		<td style=""text-align:right;"">144</td>
	                	
	                		<td style=""text-align:right;"">96</td>
	                	
	                		<td style=""text-align:right;"">52</td>
	                	
	                		<td style=""text-align:right;"">65</td>
	                	
	                		<td style=""text-align:right;"">76</td>
	                	
	                		<td style=""text-align:right;"">87</td>
	                	
	                		<td style=""text-align:right;"">97</td>
	                	
	                		<td style=""text-align:right;"">81</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Vitamin E (alpha-tocopherol)
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0.10</td>
		               
	                	
	                		<td style=""text-align:right;"">0.22</td>
	                	
	                		<td style=""text-align:right;"">0.15</td>
	                	
	                		<td style=""text-align:right;"">0.08</td>
	                	
	                		<td style=""text-align:right;"">0.10</td>
	                	
	                		<td style=""text-align:right;"">0.12</td>
	                	
	                		<td style=""text-align:right;"">0.14</td>
	                	
	                		<td style=""text-align:right;"">0.15</td>
	                	
	                		<td style=""text-align:right;"">0.13</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Vitamin D (D2 + D3)
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">µg</td>
	                	<td style=""text-align:right;"">0.0</td>
		               
	                	
	                		<td style=""text-align:right;"">0.0</td>
	                	
	                		<td style=""text-align:right;"">0.0</td>
	                	
	                		<td style=""text-align:right;"">0.0</td>
	                	
	                		<td style=""text-align:right;"">0.0</td>
	                	
	                		<td style=""text-align:right;"">0.0</td>
	                	
	                		<td style=""text-align:right;"">0.0</td>
	                	
	                		<td style=""text-align:right;"">0.0</td>
	                	
	                		<td style=""text-align:right;"">0.0</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Vitamin D
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">IU</td>
	                	<td style=""text-align:right;"">0</td>
		               
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Vitamin K (phylloquinone)
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">µg</td>
	                	<td style=""text-align:right;"">0.5</td>
		               
	                	
	                		<td style=""text-align:right;"">1.1</td>
	                	
	                		<td style=""text-align:right;"">0.8</td>
	                	
	                		<td style=""text-align:right;"">0.4</td>
	                	
	                		<td style=""text-align:right;"">0.5</td>
	                	
	                		<td style=""text-align:right;"">0.6</td>
	                	
	                		<td style=""text-align:right;"">0.7</td>
	                	
	                		<td style=""text-align:right;"">0.8</td>
	                	
	                		<td style=""text-align:right;"">0.6</td>
	                	
	                	
	                	</tr>
                	
               		 
               	
                <tr class=""even"" >
                <td style=""font-weight:bold"" colspan=""13"" bgcolor=""#dddddd"" >Lipids</td>
                </tr>
                	
                	
	                	<tr class=""odd"">
	                	<td >Fatty acids, total saturated
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">0.112</td>
		               
	                	
	                		<td style=""text-align:right;"">0.252</td>
	                	
	                		<td style=""text-align:right;"">0.168</td>
	                	
	                		<td style=""text-align:right;"">0.091</td>
	                	
	                		<td style=""text-align:right;"">0.113</td>
	                	
	                		<td style=""text-align:right;"">0.132</td>
	                	
	                		<td style=""text-align:right;"">0.152</td>
	                	
	                		<td style=""text-align:right;"">0.170</td>
	                	
	                		<td style=""text-align:right;"">0.141</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Fatty acids, total monounsaturated
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">0.032</td>
		               
	                	
	                		<td style=""text-align:right;"">0.072</td>
	                	
	                		<td style=""text-align:right;"">0.048</td>
	                	
	                		<td style=""text-align:right;"">0.026</td>
	                	
	                		<td style=""text-align:right;"">0.032</td>
	                	
	                		<td style=""text-align:right;"">0.038</td>
	                	
	                		<td style=""text-align:right;"">0.044</td>
	                	
	                		<td style=""text-align:right;"">0.049</td>
	                	
	                		<td style=""text-align:right;"">0.040</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""odd"">
	                	<td >Fatty acids, total polyunsaturated
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">g</td>
	                	<td style=""text-align:right;"">0.073</td>
		               
	                	
	                		<td style=""text-align:right;"">0.164</td>
	                	
	                		<td style=""text-align:right;"">0.109</td>
	                	
	                		<td style=""text-align:right;"">0.059</td>
	                	
	                		<td style=""text-align:right;"">0.074</td>
	                	
	                		<td style=""text-align:right;"">0.086</td>
	                	
	                		<td style=""text-align:right;"">0.099</td>
	                	
	                		<td style=""text-align:right;"">0.111</td>
	                	
	                		<td style=""text-align:right;"">0.092</td>
	                	
	                	
	                	</tr>
                	
               		 
	                	<tr class=""even"">
	                	<td >Cholesterol
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0</td>
		               
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                	
	                	</tr>
                	
               		 
               	
                <tr class=""even"" >
                <td style=""font-weight:bold"" colspan=""13"" bgcolor=""#dddddd"" >Other</td>
                </tr>
                	
                	
	                	<tr class=""odd"">
	                	<td >Caffeine
	                	
	                	
	                	</td>
	                	
	                	<td style=""text-align:center;"">mg</td>
	                	<td style=""text-align:right;"">0</td>
		               
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                		<td style=""text-align:right;"">0</td>
	                	
	                	
	                	</tr>
                	
               		 
               	
                </tbody>
                </table>
				
                </div>
               </form>
               
                
                 
                    	
               
            </div>
           
        </div>
    
        <script src=""/ndb/static/js/application.js"" type=""text/javascript"" ></script>

        <div class=""footer"">
        National Nutrient Database for Standard Reference<br>Release 25
			&nbsp;&nbsp;Software v.1.2 11-19-2012
		</div>
        </div>
    </body>
</html>
"
            : HttpRequestUtility.MakeRequest(ServiceUrlMeasures + food.FoodID, new List<KeyValuePair<string, string>>(), HttpRequestUtility.RequestType.GET);

            // Two separate documents are loaded from the same response: one for the table, which
            // gives access to the body rows, and one for the header alone, which gives access to
            // the column headers.
            HtmlDocument doc = new HtmlDocument();
            // Only the text between the first "<table>" and the next "</table>" is parsed. On the
            // detail page that is the nutrient table, whose opening tag has no attributes; a table
            // tag with attributes would not match this marker. The slice is parsed as a fragment,
            // so its thead and tbody end up as top-level nodes of the document, which the
            // Element("tbody") lookup below depends on.
            doc.LoadHtml(StringParser.Parse(@"<table>", @"</table>", webResponse));
            
            HtmlDocument headDoc = new HtmlDocument();
            // The header is parsed separately because on the detail page the th cells are not
            // wrapped in a tr. They follow a tr that holds only the Apply Changes button cell, so
            // in this fragment they sit directly under the document node where Elements("th")
            // finds them.
            headDoc.LoadHtml(StringParser.Parse(@"<thead>", @"</thead>", webResponse));

            // Maps a header index to whether that column carries serving values. Body cells are
            // looked up by the same index, so a header index and a body column index must refer to
            // the same column. On the detail page they line up: 0 is the nutrient, 1 the unit, 2
            // the per-100g value, then one index per household measure.
            var isServingColumn = new Dictionary<int, bool>();
            // Only top-level th elements are taken. The td cell in the button row above them is
            // ignored, so it does not shift the column indices.
            var headers = headDoc.DocumentNode.Elements("th").ToArray();
            for (int i = 0; i < headers.Count(); ++i) {
                var header = headers[i];
                // A header with more than one child node counts as a serving column. The
                // "Nutrient" and "Unit" headers each contain a single text node and give false.
                // The per-100g header contains an input, a br and text, and each measure header
                // contains an input, br tags, text and a comment, so those give true.
                isServingColumn[i] = header.ChildNodes.Count > 1;
            }
            // Keyed by body column index. An entry exists only for columns whose header could be
            // read while the first processed row was handled, and only those columns ever receive
            // nutrients.
            var servings = new Dictionary<int, USDAServiceServing>();
            // Direct tr children of the tbody. Element returns null when the table slice has no
            // top-level tbody, and the chained Elements call then throws NullReferenceException.
            var rows = doc.DocumentNode.Element("tbody").Elements("tr").ToArray();
            // Starts at 1 so rows[0] is skipped. On the detail page that row is the "Proximates"
            // group heading, a single cell spanning the table. Later heading rows such as
            // "Minerals" are not skipped, but they have only one td, so they set nutrientId and
            // add nothing.
            for (int i = 1; i < rows.Length; ++i) {                        
                var row = rows[i];
                // Declared inside the row loop so each row starts with no ID or name. A row
                // without a first cell can therefore never attach a nutrient under the previous
                // row's ID.
                String nutrientId = null;
                String nutrientName = null;
                // Cells are taken in document order and indexed the same way as the header cells.
                // A row with more cells than there are headers would reach an index missing from
                // isServingColumn and throw KeyNotFoundException.
                var cols = row.Elements("td").ToArray();
                for (int j = 0; j < cols.Length; ++j) {
                    // The first two cells describe the nutrient and every later cell holds a value
                    // for one column. The switch relies on cells arriving in index order, so
                    // nutrientId and nutrientName are already set by the time any value cell is
                    // read.
                    switch (j) {
                        case 0:
                            // The first cell's trimmed text becomes the key for the nutrient. On
                            // the detail page this is the nutrient's name, such as "Water" or
                            // "Energy". "Energy" is the exact name GetNutrition later passes to
                            // GetNutrient.
                            nutrientId = cols[j].InnerText.Trim();
                            // continue and break both move on to the next cell here, because the
                            // switch is the last statement of the loop body. continue is needed
                            // inside the nested if blocks below to skip the rest of a column's
                            // handling.
                            continue;
                        case 1:
                            // The second cell's trimmed text. On the detail page this is the unit,
                            // such as "g", "mg" or "IU". It is passed second to ServingNutrient,
                            // the same position GetNutrition uses for a nutrient's Unit.
                            nutrientName = cols[j].InnerText.Trim();
                            continue;
                        default:
                            // Columns whose header was not marked as a serving column fall through
                            // to the break and are ignored. The indexer throws if j was never
                            // recorded from the header.
                            if (isServingColumn[j]) {
                                // 100g serving is special case
                                if (!servings.ContainsKey(j) && j > 1 && i == 1) {
                                    // Defaults used only if a header branch below fails to assign
                                    // them. Every path that reaches the serving construction
                                    // assigns both.
                                    double quantity = 0;
                                    String unit = null;
                                    // Splits the header's markup on the literal "<br>". A measure
                                    // header on the detail page, such as the one for "cup, mashed"
                                    // weighing 225g, splits into three pieces: the input markup,
                                    // the measure description, and the piece beginning with the
                                    // gram weight. A self-closing "<br/>" does not match this
                                    // separator and leaves its text joined to its neighbour.
                                    var stuff = headers[j].InnerHtml.Split(new string[]{"<br>"}, StringSplitOptions.None);
                                    // The per-100g column is recognised by exactly two pieces and
                                    // the text "100.0g" anywhere in the header. It gets the fixed
                                    // unit "100g" and quantity 100 instead of values read from the
                                    // header, because its header carries no separate description
                                    // and weight.
                                    if (stuff.Length == 2 &&  headers[j].InnerHtml.Contains("100.0g")) {
                                        unit = "100g";
                                        quantity = 100;
                                    }
                                    else{
                                        // Headers that split into fewer than two pieces cannot
                                        // carry a description and a weight. Skipping them here
                                        // leaves servings without that column. Since servings are
                                        // only created while i is 1, the column then stays out of
                                        // the result for every later row as well.
                                        if (stuff.Length < 2) {
                                            continue;
                                        }
                                        // The third piece is matched against
                                        // Constants.RgxWhiteSpace, and only group 1 of that match
                                        // is used as the quantity. Which text group 1 captures is
                                        // defined by that pattern, so changing the pattern changes
                                        // how every measure's weight is read.
                                        var match = Constants.RgxWhiteSpace.Match(stuff[2]);
                                        // The quantity is parsed with the invariant culture, so a
                                        // decimal point is always '.', whatever the server's
                                        // locale. A thousands separator is accepted, so "1,000"
                                        // reads as 1000.
                                        if (!match.Success || !match.Groups[1].Success ||
                                            !double.TryParse(match.Groups[1].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out quantity)) {
                                            // A failed match, a missing group 1 or non-numeric
                                            // text leaves the column without a serving, which
                                            // drops that measure from the result without any
                                            // error.
                                            continue;
                                        }
                                        // The second piece, trimmed of the surrounding line breaks
                                        // and tabs, is the measure description. For the detail
                                        // page's first measure column this is "cup, mashed", and
                                        // it becomes the serving's unit text.
                                        unit = stuff[1].Trim();
                                    }
                                    // Each serving is built with 1, the unit text and the
                                    // quantity, and points back at the requested food. For the
                                    // "cup, mashed" column the unit is "cup, mashed" and the
                                    // quantity is whatever number group 1 yielded from the 225g
                                    // piece.
                                    servings[j] = new USDAServiceServing(1, unit, quantity) { Food = food };
                                }
                                // Also runs for the row that just created the serving, so the
                                // first data row's values are recorded along with every later
                                // row's.
                                if (servings.ContainsKey(j)) {
                                    double val = 0;
                                    // NumberStyles.Float allows leading and trailing white space,
                                    // so the padding around cell text does not need trimming.
                                    // Cells that do not parse are skipped, so such a nutrient is
                                    // left out of that serving rather than stored as zero. For the
                                    // Water row, the cell "74.91" in the per-100g column gives
                                    // 74.91 and "168.55" in the cup-mashed column gives 168.55. A
                                    // nutrientId of null, meaning the row had no first cell, also
                                    // skips the value.
                                    if (double.TryParse(cols[j].InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val) && nutrientId != null) {
                                        // The key and the name are both the first cell's text. The
                                        // arguments follow the name, unit, amount order that
                                        // GetNutrition also uses when it builds ServingNutrient
                                        // objects.
                                        servings[j].NutritionProperties.Add(nutrientId, new ServingNutrient(nutrientId, nutrientName, val));
                                    }
                                }
                            }
                            // Ends the default case. Non-serving columns reach this line directly,
                            // and serving columns reach it after their value has been handled.
                            break;
                    }                    
                }
            }
            // Returns the dictionary's value collection directly, one serving per column that
            // produced one. If no header could be read, or the table has no data rows, the result
            // is empty.
            return servings.Values;
        }

        /// <summary>
        /// Returns a new serving copied from food and scaled by amount, with Calories taken from
        /// the scaled Energy nutrient. The food passed in is only read, never modified here.
        /// </summary>
        public static USDAServiceServing GetNutrition(CommonFoodServing food, double amount) {
            // Checked before the null test, so a call with a null food and a zero amount reports
            // the missing quantity, not the missing food. NaN compares false with zero and passes
            // this check.
            if (amount <= 0) {
                throw new PelteDexException(
                    I18nUtils.GetString("Errors", "QuantityRequired")
                );
            }

            if (food == null) {
                // Unlike the other errors in this class, this message is a fixed English string
                // and is not looked up through I18nUtils.
                throw new PelteDexException("Food must be specified");
            }

            // The copy is taken first so that scaling does not act on the caller's object.
            CommonFoodServing nutServing = food.Clone();
            // Each nutrient is added to the copy as a new ServingNutrient built from the
            // original's Name, Unit and Amount. The copy therefore holds its own nutrient objects,
            // under the same keys, rather than sharing them with food.
            foreach (var nutrient in food.NutritionProperties)
                nutServing.NutritionProperties.Add(nutrient.Key, new ServingNutrient(nutrient.Value.Name, nutrient.Value.Unit, nutrient.Value.Amount));
            // Runs before Calories is set, so the line below reads the Energy amount as it stands
            // after scaling.
            nutServing.Scale(amount);
            // Takes the amount of the nutrient named "Energy", which is the name GetMeasurements
            // stores for the detail page's energy row, and copies it into Calories. On that page,
            // Energy per 100g is 89 kcal.
            nutServing.Calories = nutServing.GetNutrient("Energy").Amount;

            // Wraps the scaled copy in a new USDAServiceServing. The result is built from the
            // copy, so later changes to it do not come from or reach the food passed in.
            return new USDAServiceServing(nutServing);
        }

        #endregion

    }
}
